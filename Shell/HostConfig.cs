using System.Collections.Generic;
using System.Xml;

namespace iPhoneUI.Shell
{
    /// <summary>
    /// The form's own widgets, shared by all pages, and its idle timeout.
    /// </summary>
    public class HostConfig : Config
    {
        public HostConfig(XmlNode config) : base(config)
        {
        }

        public IEnumerable<WidgetConfig> Widgets
        {
            get { return GetList(n => new WidgetConfig(n), "widget"); }
        }

        /// <summary>
        /// Milliseconds without a touch before a page other than Home locks.
        /// </summary>
        public int TimeOut
        {
            get { return GetValue("@TimeOut", 20000); }
        }
    }
}
