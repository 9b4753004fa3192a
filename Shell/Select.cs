using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace iPhoneUI.Shell
{
    /// <summary>
    /// An XPath expression whose result gives a property its value.
    /// </summary>
    public class Select : Config
    {
        public Select(XmlNode config) : base(config)
        {
        }

        /// <summary>
        /// Evaluates the expression against the context node; a node set gives its first node's
        /// text.
        /// </summary>
        public object Evaluate(XmlNode context, Type type)
        {
            object result = context.CreateNavigator().Evaluate(GetNode().InnerText);

            XPathNodeIterator nodes = result as XPathNodeIterator;
            if (nodes != null)
                result = nodes.MoveNext() ? nodes.Current.Value : String.Empty;

            return Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
        }
    }
}
