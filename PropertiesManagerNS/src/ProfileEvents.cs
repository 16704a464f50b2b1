using System;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Contains the values after a value is changed.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// True when a listener cancelled the change; the value then holds the unchanged current
        /// value.
        /// </summary>
        public readonly bool Cancelled;
        public object value { get; set; }
        public object PropertyItem { get; set; }
        public ValueChangedEventArgs(object propertyItem, object value, bool cancelled = false)
        {
            this.value = value;
            this.Cancelled = cancelled;
            this.PropertyItem = propertyItem;
        }
    }

    /// <summary>
    /// Contains both old and the new values when a value is changing
    /// </summary>
    public class ValueChangingEventArgs : EventArgs
    {
        public object oldValue { get; set; }
        public object newValue { get; set; }

        /// <summary>
        /// If the class listening to this event wants a change to be cancelled it should set this to true.
        /// This is read after all event handlers have been called.
        /// If false the change is applied, if true it is cancelled.
        /// </summary>
        public bool Cancel { get; set; }
        public object PropertyItem { get; set; }

        /// <summary>
        /// Cancel starts false, so a change goes ahead unless some handler sets it.
        /// </summary>
        public ValueChangingEventArgs(object propertyItem, object oldValue, object newValue)
        {
            this.Cancel = false;
            this.oldValue = oldValue;
            this.newValue = newValue;
            this.PropertyItem = propertyItem;
        }
    }
}
