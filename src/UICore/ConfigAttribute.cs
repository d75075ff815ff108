/*
 * Names one attribute of one element in the configuration store and writes a value to it through
 * the ConfigManager singleton. Save looks up the element by name, sets the attribute and saves the
 * whole element. The value given at construction is used only by the parameterless Save.
 */
using System;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Config attribute in the xml node.
    /// </summary>
    public sealed class ConfigAttribute
    {
        #region Private Fields

        private string _elementName;
        private string _attributeName;
        /// <summary>
        /// Stays null when the two-argument constructor is used, so calling Save() on such an
        /// instance returns false and does not touch the store.
        /// </summary>
        private object _value;

        #endregion

        #region Ctors
        /// <summary>
        /// Initializes a ConfigAttribute instance.
        /// </summary>
        /// <param name="elementName">The first element name in the config xml file.</param>
        /// <param name="attributeName">Attribute name in the element node.</param>
        public ConfigAttribute(string elementName, string attributeName)
        {
            _elementName = elementName;
            _attributeName = attributeName;
        }

        /// <summary>
        /// Initializes a ConfigAttribute instance.
        /// </summary>
        /// <param name="elementName">The first element name in the config xml file.</param>
        /// <param name="attributeName">Attribute name in the element node.</param>
        /// <param name="value">Value held in the attribute.</param>
        public ConfigAttribute(string elementName, string attributeName, object value)
            : this(elementName, attributeName)
        {
            _value = value;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// The first element name in the config xml file.
        /// </summary>
        public string ElementName
        {
            get { return _elementName; }
        }

        /// <summary>
        /// Attribute name in the element node.
        /// </summary>
        public string AttributeName
        {
            get { return _attributeName; }
        }

        /// <summary>
        /// The value held in the attribute.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves current attribute to the config file.
        /// </summary>
        /// <returns>True if successful, false if something goes wrong.</returns>
        public bool Save()
        {
            return Save(_value);
        }

        /// <summary>
        /// Saves the value to the specified attribute to the config file.
        /// </summary>
        /// <param name="value">The value to the attribute.</param>
        /// <returns>True if successful, false if something goes wrong.</returns>
        public bool Save(object value)
        {
            // Returns false and writes nothing when the value is null, the element is not found,
            // or the attribute name is null or empty.
            if (value != null)
            {
                ConfigElement element = ConfigManager.Instance.GetConfigElement(_elementName);
                if (element != null && !string.IsNullOrEmpty(_attributeName))
                {
                    element.SetProperty(_attributeName, value);
                    // The whole element is saved after this single property change; true is
                    // returned once that call finishes, and any exception from it propagates
                    // instead of becoming false.
                    ConfigManager.Instance.Save(element);
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
