/*
 * Resolves one property element to a value. A select child is evaluated; failing that, a list
 * child is created; failing that, an object child is instantiated. With none of these, the
 * element's own text is coerced to the requested type. Each accessor queries the node again and
 * returns null when its child is absent.
 */
using System;
using System.Xml;

namespace iPhoneUI.Shell
{
    public class PropertyConfig : Config
    {
        public Select SelectStatement
        {
            get
            {
                XmlNode select = GetNode().SelectSingleNode("select");

                if (select != null)
                    return new Select(select);

                return null;
            }
        }

        public ListConfig ListConfig
        {
            get
            {
                XmlNode list = GetNode().SelectSingleNode("list");

                if (list != null)
                    return new ListConfig(list);

                return null;
            }
        }

        public ObjectConfig ObjectConfig
        {
            get
            {
                XmlNode obj = GetNode().SelectSingleNode("object");

                if (obj != null)
                    return new ObjectConfig(obj);

                return null;
            }
        }

        public object GetValue(Type type)
        {
            // The checks run in order of precedence: an element holding both a list child and an
            // object child yields the list.
            Select select = SelectStatement;

            if (select != null)
                return select.Evaluate(GetNode(), type);

            ListConfig list = ListConfig;
            if (list != null)
                return list.Create();


            ObjectConfig obj = ObjectConfig;
            if (obj != null)
                return obj.CreateInstance();

            // Empty text or an unsupported type comes back as the raw string, as CoerceInnerText
            // does.
            return GetNode().CoerceInnerText(type);

        }


        public PropertyConfig(System.Xml.XmlNode config) : base(config)
        {
        }
    }
}
