/*
 * Extension helpers for configuration XML. Convert maps the nodes an XPath selects to a list of
 * objects. The Position overloads find a node's index by reference, either in a given list or
 * among its parent's element children. CoerceInnerText turns a node's text into a scalar, enum,
 * date or named Color, and otherwise leaves it as a string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;

namespace iPhoneUI
{
    public static class XmlNodeExtensions
    {
        public static IEnumerable<T> Convert<T>(this XmlNode node, Func<XmlNode, T> convert, string xpath)
        {
            Debug.Assert(node != null);

            // Results are copied into a list at once; no match gives an empty list.
            List<T> result = new List<T>();

            foreach (XmlNode n in node.SelectNodes(xpath))
            {
                result.Add(convert(n));
            }

            return result;
        }

        public static int Position(this XmlNode node, XmlNodeList list)
        {
            Debug.Assert(list != null);

            int i = 0;
            foreach (XmlNode n in list)
            {
                // Matching is by reference, so an identical-looking copy does not count; -1 means
                // the node is not in the list.
                if (Object.ReferenceEquals(node, n))
                    return i;

                i++;
            }

            return -1;
        }

        public static int Position(this XmlNode node)
        {
            // "*" selects element children only, skipping text and comments. A node that is the
            // third element under its parent returns 2. The node must have a parent.
            return node.Position(node.ParentNode.SelectNodes("*"));
        }

        public static object CoerceInnerText(this XmlNode node, Type type)
        {
            Debug.Assert(node != null);
            
            // Try to coerce the inner text into scalar types
            string value = node.InnerText; 
            
            // Empty text and unlisted types both return the string unchanged, so the result is not
            // always of the requested type.
            if (!string.IsNullOrEmpty(value))
            {
                // Enums are checked first. Parsing ignores case, and an unknown name throws
                // ArgumentException.
                if (type.IsEnum)
                    return Enum.Parse(type, value, true);

                if (type == typeof(bool))
                    return XmlConvert.ToBoolean(value);

                if (type == typeof(byte))
                    return XmlConvert.ToByte(value);

                if (type == typeof(int))
                    return XmlConvert.ToInt32(value);

                if (type == typeof(double))
                    return XmlConvert.ToDouble(value);

                if (type == typeof(DateTime))
                    return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local);

                if (type == typeof(System.Drawing.Color))
                {
                    return GetKnownColor(value);
                }
            }

            return value;
        }

        private static System.Drawing.Color GetKnownColor(string color)
        {
            // Looks up a public static Color property by case-insensitive name, so "red" or "RED"
            // yields Color.Red.
            System.Reflection.PropertyInfo p = typeof(System.Drawing.Color).GetProperty(color, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty);
            
            if (p != null)
                return (System.Drawing.Color)p.GetValue(typeof(System.Drawing.Color), null);

            // An unknown name falls back to White instead of throwing.
            return System.Drawing.Color.White;
        }
    }
}
