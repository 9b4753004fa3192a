/*
 * Wraps a widget-reference config node, adding nothing to Config.
 */
using System.Xml;
using iPhoneUI.Commands;
using iPhoneUI.Widgets;

namespace iPhoneUI.Shell
{
	public class WidgetRefConfig : Config
	{
		public WidgetRefConfig(XmlNode config) : base(config)
		{
		}
	}
}
