using System.Xml;
using iPhoneUI.Widgets;

namespace iPhoneUI.Shell
{
    /// <summary>
    /// A widget: its type, name, properties and where it snaps.
    /// </summary>
    public class WidgetConfig : ObjectConfig
    {
        public WidgetConfig(XmlNode config) : base(config)
        {
        }

        public SnapStyle SnapStyle
        {
            get { return (SnapStyle)GetValue("@SnapStyle", SnapStyle.None); }
        }
    }
}
