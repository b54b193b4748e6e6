/*
 * Raised by FirmwareBroadcaster when a data chunk gets no response after ten sends.
 */
using System;

namespace JaldaLin
{
    public class FirmwareBroadcastException : Exception
    {
        public FirmwareBroadcastException()
        {
            
        }
    }
}
