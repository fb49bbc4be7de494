using System;

namespace ElroMex
{
    // Defines a friendly name to show up in an editor window
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class FriendlyName : Attribute
    {
        #region Properties
        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        public string Value { get; private set; }
        #endregion

        /// <summary>
        /// Value is set only here, at construction. AllowMultiple false limits each field to one
        /// name.
        /// </summary>
        public FriendlyName(string name)
        {
            Value = name;
        }
    }
}
