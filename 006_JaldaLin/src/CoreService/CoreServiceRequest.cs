/*
 * Holds one queued send: a single command or a list of commands, the built raw string, and the
 * counters the queue uses to decide when it has expired. Its lifetime runs from construction,
 * extended by an optional extra span. The timeout it is measured against depends on whether it has
 * been transmitted yet and on the connection state at creation.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace JaldaLin
{
    public class CoreServiceRequest
    {
        private readonly bool _allowRetransmit;
        private readonly int _tickCount;
        private readonly bool _connected;

        public bool IsFaulted = false;

        public BoxCommand Command { get; }

        public IEnumerable<BoxCommand> Commands { get; }

        public string RawString;

        public bool ToDelete;

        public int TransmitCount;

        public CoreServiceRequest(BoxCommand command, bool allowRetransmit, int additionalLifespan, bool connected) : this(allowRetransmit, additionalLifespan, connected)
        {
            Command = command;
        }

        /// <summary>
        /// The list constructor always allows retransmission and adds no extra lifespan.
        /// </summary>
        public CoreServiceRequest(IEnumerable<BoxCommand> commands, bool connected) : this(true, 0, connected)
        {
            Commands = commands;
        }

        private CoreServiceRequest(bool allowRetransmit, int additionalLifespan, bool connected)
        {
            _allowRetransmit = allowRetransmit;
            // Moving the start tick forward by the extra lifespan keeps Ticks negative until that
            // span has passed.
            _tickCount = Environment.TickCount + additionalLifespan;
            _connected = connected;
        }

        /// <summary>
        /// Expired after more than 10 transmissions, once faulted when retransmission is off, or
        /// when no lifetime remains.
        /// </summary>
        public bool IsFaultedOrTimeout
        {
            get
            {
                if (TransmitCount > 10)
                {
                    return true;
                }

                if (IsFaulted == true && _allowRetransmit == false)
                {
                    return true;
                }

                if (LifeTime <= 0)
                {
                    return true;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Remaining milliseconds: with an extra lifespan of 500, a timeout of 1000 and 200 ms
        /// since creation, Ticks is -300 and LifeTime is 1300.
        /// </summary>
        public int LifeTime => Timeout - Ticks;

        public int Ticks => Environment.TickCount - _tickCount;

        /// <summary>
        /// The peek timeout applies only before the first transmission; after that the send timeout
        /// is used, still counted from the creation tick rather than from the send.
        /// </summary>
        public int Timeout
        {
            get
            {
                return TransmitCount == 0 ? PeekTimeout : Timings.CoreService.ProcessQueueSendTimeout;
            }
        }

        /// <summary>
        /// Chosen by the connection flag passed at creation; the short-timed value applies only to
        /// a single Command with ShortTimed set.
        /// </summary>
        private int PeekTimeout
        {
            get
            {
                if (_connected)
                {
                    if (Command?.ShortTimed == true)
                    {
                        return Timings.CoreService.PeekFromQueueTimeoutConnectedShortTimed;
                    }

                    return Timings.CoreService.PeekFromQueueTimeoutConnected;
                }

                return Timings.CoreService.PeekFromQueueTimeoutDisconnected;

            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(">>> CoreServiceRequest >>>");

            if (Command != null)
            {
                sb.AppendLine(Command.ToString());
            }
            else if (Commands != null)
            {
                foreach (BoxCommand c in Commands)
                {
                    sb.AppendLine(c.ToString());
                }
            }
            else
            {
                sb.AppendLine("<<empty>>");
            }

            sb.AppendLine("<<< CoreServiceRequest <<<");
            return sb.ToString();
        }
    }
}
