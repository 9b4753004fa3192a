/*
 * Builds a typed List<T> from an XML config node. The element type comes from the node's OfType
 * attribute, and each "object" child supplies one item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Collections;

namespace iPhoneUI.Shell
{
	public class ListConfig : Config
	{
        private Type m_itemType;

		public ListConfig(XmlNode config) : base(config)
		{
            // The type is resolved once here and reused by every Create call.
            m_itemType = Type.GetType(GetValue("@OfType"));
		}

		public IList Create()
		{
			IList list = CreateListInstance();
			foreach (ObjectConfig item in this.ListContents)
			{
                // Each instance must be assignable to the OfType type, because IList.Add on a
                // List<T> rejects any other type.
                list.Add(item.CreateInstance());
                
			}
			return list;
		}

		public IEnumerable<ObjectConfig> ListContents
		{
			get
			{
				return this.GetNode().Convert<ObjectConfig>(n => new ObjectConfig(n), "object");
			}
		}

		private IList CreateListInstance()
		{
			// Makes a closed List<T> at run time, because the element type is known only from the
			// config.
			return Activator.CreateInstance(typeof(List<>).MakeGenericType(new Type[] { m_itemType })) as IList;
		}
	}
}
