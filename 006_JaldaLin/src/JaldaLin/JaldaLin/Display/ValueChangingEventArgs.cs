/*
 * Carries a writable Cancel flag so handlers of a value-changing event can veto the change.
 */
using System;

namespace JaldaLin
{
    public class ValueChangingEventArgs : EventArgs
    {
        public bool Cancel;
    }
}
