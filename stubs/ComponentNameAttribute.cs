// Stand-in for the framework's component metadata attribute.
using System;

namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Marks a component element; it keeps the value it is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ComponentNameAttribute : Attribute
    {
        private string _value;

        /// <summary>
        /// Creates the attribute with its value.
        /// </summary>
        public ComponentNameAttribute(string value)
        {
            _value = value;
        }

        /// <summary>
        /// The value given to the attribute.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
