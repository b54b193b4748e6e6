/*
 * Batches program transmissions: Send only queues a send on the base throttler, built with 100,
 * and OnSend later transmits the editor's program, full or not as fixed at construction.
 */
namespace JaldaLin
{
    /// <summary>
    /// Throttler for program transmission.
    /// </summary>
    internal class ProgramTransmitThrottler : GenericThrottler
    {
        private readonly IEditor _editor;
        private readonly bool _sendFull;

        public ProgramTransmitThrottler(IEditor editor, bool sendFull) : base(100)
        {
            _editor = editor;
            _sendFull = sendFull;
        }

        public void Send()
        {
            QueueSend();
        }

        protected override void OnSend()
        {
            _editor.TransmitProgramThrottled(_sendFull);
        }
    }
}
