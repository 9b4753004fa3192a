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
            // Type.GetType needs a name it can resolve. If it returns null, building the list will
            // fail.
            m_itemType = Type.GetType(GetValue("@OfType"));
		}

		public IList Create()
		{
			IList it = CreateListInstance();
			// Each child "object" node becomes one item, kept in document order.
			foreach (ObjectConfig item in this.ListContents)
			{
                it.Add(item.CreateInstance());
                
			}
			return it;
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
			Type gl = typeof(List<>);
			Type cmp = gl.MakeGenericType(new Type[] { m_itemType });
            
			return Activator.CreateInstance(cmp) as IList;
		}
	}
}
