/*
 * Holds the old and new value of a change, passed boxed as object.
 */
using System;

namespace PSBase
{
    public class PSValueChangedEventArgs : EventArgs
    {
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }

        public PSValueChangedEventArgs(object old_value, object new_value)
        {
            OldValue = old_value;
            NewValue = new_value;
        }
    }
}
