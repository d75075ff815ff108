/*
 * Holds one named settings group as a sorted map from property name to value and reads or writes
 * it as XML, one child element per property. Non-string values carry their type's full name in a
 * Type attribute. Both directions use that type's TypeConverter under the invariant culture, so
 * Load can rebuild what Save wrote. GetProperty with a default doubles as registration: a missing
 * non-null default is stored and later saved.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

namespace VirtualCamera.UICore
{
    public class ConfigElement
    {
        private string _name;

        /// <summary>
        /// Keyed by property name, with each value wrapped in a Property. SortedList keeps the keys
        /// ordered, so saved elements come out sorted by name.
        /// </summary>
        private SortedList _properties = new SortedList();

        /// <summary>
        /// Wraps either a live object in PropertyValue or raw Type and Value strings; the writer
        /// overload of Save outputs the raw strings as they are when both are present.
        /// </summary>
        private sealed class Property
        {
            public object PropertyValue { get; set; }
            public string Type { get; set; }
            public string Value { get; set; }
            public Property(object value)
            {
                this.PropertyValue = value;
            }

            public Property(string type, string value)
            {
                this.Type = type;
                this.Value = value;
            }
        }

        public ConfigElement(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name should not be null or empty.");
            }
            _name = name;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Name should not be null or empty.");
                }
                _name = value;
            }
        }

        public object GetProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name should not be null or empty.");
            }
            return this.GetProperty(name, null);
        }

        /// <summary>
        /// Returns the stored value when the name exists, even if it differs from the default.
        /// Otherwise a non-null default is stored and returned, so GetProperty("Volume", 5) returns
        /// 5 and also makes Volume part of the next Save. A null default is returned without
        /// storing anything.
        /// </summary>
        public object GetProperty(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name should not be null or empty.");
            }
            if (_properties.Contains(name))
            {
                return (_properties[name] as Property).PropertyValue;
            }
            if (value != null)
            {
                SetProperty(name, value);
            }
            return value;
        }

        public void SetProperty(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name should not be null or empty.");
            }
            // Replaces any entry already under the name, and always stores the value as a live
            // object.
            _properties[name] = new Property(value);
        }

        public void RemoveProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name should not be null or empty.");
            }
            // Removing a missing name does nothing.
            if (_properties.Contains(name))
            {
                _properties.Remove(name);
            }
        }

        internal void Load(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentException("reader is null");
            }

            // The first Read consumes the first node without turning it into a property. Every
            // later element node until the reader is exhausted becomes a property, so the reader
            // passed in should cover only this group.
            reader.Read();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    Type itemType = null;
                    string itemName = reader.Name;
                    // A missing Type attribute means a string, which matches both Save overloads
                    // because they omit the attribute for strings.
                    string itemTypeStr = reader.GetAttribute("Type");
                    // ReadString takes the element's text content and moves the reader past it.
                    string itemStr = reader.ReadString();

                    if (string.IsNullOrEmpty(itemTypeStr))
                    {
                        itemType = typeof(string);
                    }
                    else
                    {
                        // Find type from all assemblies
                        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            // The first loaded assembly that knows the full name wins. A name
                            // found in no assembly leaves itemType null, and the element is
                            // skipped without error.
                            itemType = assembly.GetType(itemTypeStr);
                            if (itemType != null)
                            {
                                break;
                            }
                        }
                    }
                    if (itemType != null)
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(itemType);
                        if (converter == null)
                        {
                            throw new NotSupportedException("Can't find specified type converter");
                        }

                        // Using the invariant culture mirrors Save, so a double saved as 1.5 reads
                        // back as 1.5 whatever the machine's locale.
                        object itemValue = converter.ConvertFromString(null, CultureInfo.InvariantCulture, itemStr);
                        // A repeated element name overwrites the earlier value.
                        this.SetProperty(itemName, itemValue);
                    }
                }
            }
        }

        internal void Save(XmlWriter writer)
        {
            // Keep the snapshot, to avoid modifying the container during iteration
            string[] originalKeys = new string[_properties.Count];
            _properties.Keys.CopyTo(originalKeys, 0);

            foreach (string name in originalKeys)
            {
                writer.WriteStartElement(name);
                Property property = _properties[name] as Property;

                string itemTypeStr = null;
                string itemValueStr = null;

                // If it was loaded from config, and never modified/get, thus it's still the same as its original
                if (!string.IsNullOrEmpty(property.Type) && property.Value != null)
                {
                    itemTypeStr = property.Type;
                    itemValueStr = property.Value;
                }
                else
                {
                    // The runtime type of the live object decides both the Type attribute and the
                    // converter.
                    Type itemType = property.PropertyValue.GetType();
                    // We don't output string's type names, because all text node are simply understood as strings by current codes
                    if (itemType != typeof(string))
                    {
                        itemTypeStr = itemType.FullName;
                        TypeConverter converter = TypeDescriptor.GetConverter(itemType);
                        itemValueStr = converter.ConvertToString(null, CultureInfo.InvariantCulture, property.PropertyValue);
                    }
                    else
                    {
                        itemValueStr = property.PropertyValue as string;
                    }
                }
                if (itemTypeStr != null && itemTypeStr != typeof(string).FullName)
                {
                    writer.WriteAttributeString("Type", itemTypeStr);
                }
                writer.WriteString(itemValueStr);
                writer.WriteEndElement();
            }
        }

        internal void Save(XmlDocument doc)
        {
            // Keep the snapshot, to avoid modifying the container during iteration
            string[] originalKeys = new string[_properties.Count];
            _properties.Keys.CopyTo(originalKeys, 0);

            // The document must already contain a VirtualCameraSettings element. The group's
            // existing child of the same name is removed first, so repeated saves replace the
            // group rather than duplicate it, and the new element goes after the root's other
            // children.
            XmlNode rootNode = doc.SelectSingleNode("VirtualCameraSettings");
            if (rootNode[Name] != null)
            {
                rootNode.RemoveChild(rootNode[Name]);
            }
            XmlElement node = doc.CreateElement(Name);

            foreach (string name in originalKeys)
            {
                // Unlike the writer overload, this one always converts the live values and ignores
                // any raw Type and Value strings.
                object item = (_properties[name] as Property).PropertyValue;
                // Property names become element names, so each must be a valid XML name or
                // CreateElement throws.
                XmlElement itemNode = doc.CreateElement(name);

                Type itemType = item.GetType();
                // We don't output string's type names, because all text node are simply understood as strings by current codes
                if (itemType != typeof(string))
                {
                    itemNode.SetAttribute("Type", itemType.FullName);
                }

                TypeConverter converter = TypeDescriptor.GetConverter(itemType);
                string itemValueStr = converter.ConvertToString(null, CultureInfo.InvariantCulture, item);
                itemNode.InnerText = itemValueStr;

                node.AppendChild(itemNode);
            }

            rootNode.AppendChild(node);
        }
    }
}
