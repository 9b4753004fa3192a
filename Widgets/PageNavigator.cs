/*
 * Draws a row of page-indicator dots, one per page, with the dot at CurrentIndex drawn with the
 * active image. The images load in OnSetOwner, so an owner must be set before OnDraw runs. Count
 * and CurrentIndex are plain settable values that each draw reads.
 */
using System.Drawing;
using iPhoneUI.Shell;

namespace iPhoneUI.Widgets
{
	public class PageNavigator : Widget
	{
		public PageNavigator()
		{
			ActivePageImage = "PageIcons/ActivePage.png";
			InactivePageImage = "PageIcons/InActivePage.png";
		}

		public string ActivePageImage { get; set; }
		public string InactivePageImage { get; set; }

		IImage m_activePage;
		IImage m_inactivePage;

		protected override void OnSetOwner()
		{
			// OnDraw uses these images when Count > 1, so drawing before an owner is set would
			// dereference null.
			m_activePage = ShellConfig.CreatePerPixelAlphaImage(this.ActivePageImage);
			m_inactivePage = ShellConfig.CreatePerPixelAlphaImage(this.InactivePageImage);
			SetInitialSize(new Size(16, 16));

			base.OnSetOwner();
		}


        public int CurrentIndex { get; set; }
        public int Count { get; set; }

		protected override void OnDraw(Canvas canvas, Rectangle clipBounds)
		{
			if (Count > 1)//Dont draw for single item.
			{
				Size size = m_activePage.Size();
				// Dots are spaced 24 px apart. For example, Width 320 and Count 3 give x = Location.X +
				// 160 - 36 = Location.X + 124.
				int x = Location.X + Size.Width / 2 - (int)(24 * (Count / 2.0)); //center horizontally
				for (int i = 0; i < Count; i++)
				{
					// Every dot uses the active image's size and the widget's top edge.
					Rectangle r = new Rectangle(x, Location.Y, size.Width, size.Height);
					// A CurrentIndex outside 0..Count-1 leaves every dot inactive.
					if (i == CurrentIndex)
						canvas.AlphaBlend(m_activePage, r);
					else
						canvas.AlphaBlend(m_inactivePage, r);
					x += 24;
				}
			}
		}

		protected override void OnDispose()
		{
			// The image references are cleared before the base class disposes.
			m_activePage = null;
			m_inactivePage = null;
			base.OnDispose();
		}
	}
}
