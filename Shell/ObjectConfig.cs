using System;
using System.Xml;

namespace iPhoneUI.Shell
{
    /// <summary>
    /// An object of the type its Type attribute names, with its properties set.
    /// </summary>
    public class ObjectConfig : Config
    {
        public ObjectConfig(XmlNode config) : base(config)
        {
        }

        public object CreateInstance()
        {
            object instance = Activator.CreateInstance(Type.GetType(GetValue("@Type"), true));
            instance.SetProperties(Properties);
            return instance;
        }
    }
}
