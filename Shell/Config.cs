/*
 * Wraps one XML configuration node and reads typed values from it by XPath. Each value falls back
 * to a given default when the node is missing or its text is empty. Typed reads funnel through one
 * generic GetValue, which takes the node text and runs a converter only on non-empty text. GetList
 * maps matching child nodes to objects, as Properties does for property elements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Diagnostics;

namespace iPhoneUI.Shell
{
    public abstract class Config : IHasXmlNode
    {
        private XmlNode m_config;

        /// <summary>
        /// The private parameterless constructor makes every derived class supply a node.
        /// </summary>
        private Config()
        {
        }

        protected Config(XmlNode config)
        {
            Debug.Assert(config != null);

            m_config = config;
        }

        public string Name
        {
            get
            {
                // Without a Name attribute the assert fires only in debug builds; elsewhere the
                // indexer returns null and the access throws NullReferenceException.
                Debug.Assert(m_config.Attributes["Name"] != null);

                return m_config.Attributes["Name"].InnerText;
            }
        }

        public IEnumerable<PropertyConfig> Properties
        {
            get
            {
                // Each direct child element named "property" becomes a PropertyConfig, and a new
                // list is built on every read.
                return GetList(n => new PropertyConfig(n), "property");
            }
        }

        protected string GetValue(string xpath)
        {
            var node = m_config.SelectSingleNode(xpath);

            // A missing node yields an empty string, so the typed overloads treat a missing node
            // and an empty one alike.
            return node != null ? node.InnerText : String.Empty;
        }

        protected string GetValue(string xpath, string defaultValue)
        {
            return GetValue(xpath, defaultValue, d => d);
        }

        protected byte GetValue(string xpath, byte defaultValue)
        {
            // For example, with default 255: "128" gives 128, no node gives 255, and "300" makes
            // XmlConvert.ToByte throw OverflowException.
            return GetValue(xpath, defaultValue, d => System.Xml.XmlConvert.ToByte(d));
        }
        protected bool GetValue(string xpath, bool defaultValue)
        {
            return GetValue(xpath, defaultValue, d => System.Xml.XmlConvert.ToBoolean(d));
        }

        protected int GetValue(string xpath, int defaultValue)
        {
            return GetValue(xpath, defaultValue, d => System.Xml.XmlConvert.ToInt32(d));
        }

        protected double GetValue(string xpath, double defaultValue)
        {
            return GetValue(xpath, defaultValue, d => System.Xml.XmlConvert.ToDouble(d));
        }

        protected Enum GetValue(string xpath, Enum defaultValue)
        {
            // Parses case-insensitively into the default's enum type, so defaultValue must not be
            // null; callers cast the returned Enum.
            return GetValue(xpath, defaultValue, d => (Enum)Enum.Parse(defaultValue.GetType(), d, true));        
        }

        protected T GetValue<T>(string xpath, T defaultValue, Func<string, T> convert)
        {
            string value = GetValue(xpath);

            // The converter runs only on non-empty text. Malformed text throws from the converter
            // rather than falling back to the default.
            if (!String.IsNullOrEmpty(value))
                return convert(value);

            return defaultValue;            
        }

        protected IEnumerable<T> GetList<T>(Func<XmlNode, T> convert, string xpath)
        {
            return m_config.Convert(convert, xpath);
        }

        public XmlNode GetNode()
        {
            return m_config;
        }
    }
}
