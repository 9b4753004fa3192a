/*
 * Reads one page element of the shell file: which Page class to create, its background image and
 * alpha, and the widgets and widget references it holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace iPhoneUI.Shell
{
    public class PageConfig : Config
    {
        public PageConfig(XmlNode config) : base(config)
        {
        }

        /// <summary>
        /// The page's Type attribute names a Page class; without one it is a plain Page.
        /// </summary>
        public Page CreateInstance()
        {
            // GetType is told to throw when the name does not resolve, and the cast throws if the
            // type is not a Page.
            return (Page)Activator.CreateInstance(Type.GetType(GetValue("@Type", typeof(Page).FullName), true));
        }

        public byte BackgroundAlpha
        {
            get { return GetValue("@BackgroundAlpha", (byte)255); }
        }

        public Bitmap CreateBackgroundImage()
        {
            // Each call makes a new Bitmap from the shell file's folder, which the caller must
            // dispose.
            return ShellConfig.CreateImage(GetValue("@Background"));
        }

        public IEnumerable<WidgetRefConfig> WidgetRefs
        {
            get { return GetList(n => new WidgetRefConfig(n), "widgetref"); }
        }

        public IEnumerable<WidgetConfig> Widgets
        {
            get { return GetList(n => new WidgetConfig(n), "widget"); }
        }
    }
}
