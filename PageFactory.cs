/*
 * Builds a Page for one owner form from its configuration. The configuration creates the page
 * instance, which is then given the owner, bounds, background, widget references and properties
 * before its widgets are created and placed. Widgets are made in four passes by snap style: Top,
 * Bottom, Fill, then None. Each placement therefore sees only the widgets placed before it.
 */
using System.Collections.Generic;
using iPhoneUI.Shell;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using iPhoneUI.Widgets;
using System.Linq;

namespace iPhoneUI
{
    public class PageFactory
    {
        private Form m_owner;

        public PageFactory(Form owner)
        {
            Debug.Assert(owner != null);

            m_owner = owner;
        }

        /// <summary>
        /// Create the page instance and then create all the decorations for the page
        /// </summary>
        /// <param name="pageConfig">page description</param>
        /// <returns>Page instance object</returns>
        public Page CreatePage(PageConfig pageConfig, Rectangle pageBounds)
        {
            Debug.Assert(pageConfig != null);

            Page p = pageConfig.CreateInstance();

            // Owner is set first; its setter works out the drag thresholds from the form width.
            p.Owner = m_owner;
            p.Name = pageConfig.Name;
            p.Bounds = pageBounds;
            p.BackgroundAlpha = pageConfig.BackgroundAlpha;
            p.BackgroundImage = pageConfig.CreateBackgroundImage();
            p.Name = pageConfig.Name;
            p.WidgetRefs = pageConfig.WidgetRefs;
            p.SetProperties(pageConfig.Properties);
            
            // Create widgets in order of positioning
            CreateWidgets(p, pageConfig.Widgets.Where(w => w.SnapStyle == SnapStyle.Top), pageBounds);
            CreateWidgets(p, pageConfig.Widgets.Where(w => w.SnapStyle == SnapStyle.Bottom), pageBounds);
            CreateWidgets(p, pageConfig.Widgets.Where(w => w.SnapStyle == SnapStyle.Fill), pageBounds);
            CreateWidgets(p, pageConfig.Widgets.Where(w => w.SnapStyle == SnapStyle.None), pageBounds);

            return p;
        }

        private void CreateWidgets(Page instance, IEnumerable<WidgetConfig> configs, Rectangle bounds)
        {
            foreach (WidgetConfig widget in configs)
            {
                // Placement is given the widgets already on the page, before the new one is added,
                // so it is positioned relative to those and not to itself.
                Widget w = WidgetFactory.CreateWidget(instance, widget);

                WidgetFactory.PlaceWidget(bounds, instance.Widgets.Values, w); 

                // Widgets are keyed by their configured name; Dictionary.Add throws
                // ArgumentException if two widgets share a name.
                instance.Widgets.Add(widget.Name, w);
            }
        }

    }
}
