namespace JaldaLin.Messages
{
    /// <summary>
    /// Progress of the layer broadcast, sent by LayersBroadcaster to the navbar (INavigationLayersBroadcastElement).
    /// </summary>
    public class LayersBroadcast
    {
        public int Progress { get; }

        public LayersBroadcast(int progress)
        {
            Progress = progress;
        }
    }
}
