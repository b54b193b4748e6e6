namespace JaldaLin
{
	public enum LayersBroadcastResult
	{
		None,
		Success,
		Cancelled,
		Failed
	}

	public enum LayersBroadcastStates
	{
		Idle,
		Starting,
		WaitingForId,
		SendingChunks,
		Finishing
	}
}
