/*
 * Defines the contract for controls that edit one value (caption, value, selection source, change
 * event and Init), the numbered kinds of control, and the delegate for value-change notifications.
 */
using System;
using System.Collections.Generic;

namespace PSBase
{
    public interface IPSValueControl
    {
        string Caption { get; set; }
        object Value { get; set; }
        System.Collections.IEnumerable SelectionSource { get; set; }
        event PSValueChangedEvent ValueChanged;
        void Init();
    }

    public enum PSControlType
    {
        /// <summary>
        /// Auto is zero, so a PSControlType field that is never assigned reads as Auto.
        /// </summary>
        Auto = 0,
        ReferenceWindow = 1,
        ReferenceCombo = 2,
        DecimalBox = 3,
        CheckBox = 4,
        TimeSpan = 5,
        DateTime = 6,
        IntegerBox = 7,
        FileSelector = 8,
        Combo = 9,
        TextBox = 10,
    }

    public delegate void PSValueChangedEvent(object sender, PSValueChangedEventArgs args); 
}
