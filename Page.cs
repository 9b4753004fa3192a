/*
 * Runs one screen of the shell: it holds its widgets by name, routes the owner form's mouse input,
 * and draws its background and widgets. A press starts a drag and goes to every widget. Moves then
 * either update the drag, when drag navigation is on, or go to the widgets. A release turns the
 * drag direction into a Navigate event for the previous or next page. Draw paints the background,
 * blended when BackgroundAlpha is below 255, then each widget through a canvas offset by the drag.
 * Owner and BackgroundImage must be set before input or drawing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using iPhoneUI.Shell;
using iPhoneUI.Widgets;
using System.Linq;

namespace iPhoneUI
{
    public class Page : IWidgetOwner, IDisposable
    {
        public event NavigationEventHandler Navigate;

        /// <summary>
        /// Shared by the three mouse handlers: a press starts it, a move updates it, and a release
        /// reads its direction and resets it. Draw reads its axis delta.
        /// </summary>
        private DragState m_dragState = new DragState();

        private Bitmap m_backgroundImage;
        private Rectangle m_backgroundImageBounds;
        private Form m_owner;

        private bool m_dragNavigate;

        // Dictionary containing all the widgets
        public readonly IDictionary<string, Widget> Widgets = new Dictionary<string, Widget>();

        /// <summary>
        /// Going through the property rather than the field also gives the drag state its
        /// horizontal axis.
        /// </summary>
        public Page()
        {
            DragNavigate = true;
        }
        /// <summary>
        /// Handles to the Owner loaded
        /// </summary>
        public Form Owner
        {
            get { return m_owner; }
            set
            {
                Debug.Assert(value != null);

                m_owner = value;

                // The thresholds scale with the form width. A 240-pixel form gives 240 / 70 = 3 by
                // integer division, and 240 / 2 = 120.
                m_dragState.StartThreshold = m_owner.Width / 70;
                m_dragState.CommitThreshold = m_owner.Width / 2;
            }
        }

        public bool DragNavigate
        {
            get { return m_dragNavigate; }
            set
            {
                m_dragNavigate = value;

                // While drag navigation is on, drags are tracked along the horizontal axis;
                // otherwise along the vertical one.
                if (m_dragNavigate)
                    m_dragState.ContraintAxis = DragAxis.Horizontal;
                else
                    m_dragState.ContraintAxis = DragAxis.Vertical;
            }
        }
        public Rectangle Bounds { get; set; }
        public byte BackgroundAlpha { get; set; }
        public string Name { get; set; }
        public IEnumerable<WidgetRefConfig> WidgetRefs { get; set; }
        public string NextPage { get; set; }
        public string PreviousPage { get; set; }

        public int Width
        {
            get
            {
                return Bounds.Width;
            }
        }

        public Bitmap BackgroundImage
        {
            get
            {
                return m_backgroundImage;
            }
            set
            {
                // Free up the old one if there was one
                SafeDisposer.SafeDispose(m_backgroundImage);

                Debug.Assert(value != null);

                m_backgroundImage = value;
                m_backgroundImageBounds = new Rectangle(0, 0, m_backgroundImage.Width, m_backgroundImage.Height);
            }
        }

        public void GotoPage(string page)
        {
            OnNavigate(page);
        }
       
        public Size ScaleSize(Size size)
        {
            // These scale methods serve widgets through IWidgetOwner; SetInitialSize in Widget
            // calls ScaleSize.
            return ShellConfig.ScaleSize(size);
        }

        public int ScaleX(int x)
        {
            return ShellConfig.ScaleX(x);
        }

        public int ScaleY(int y)
        {
            return ShellConfig.ScaleY(y);
        }

        protected virtual void OnNavigate(string page)
        {
            // Nothing is raised when no handler is attached or the name is null or empty, so a
            // page with no NextPage or PreviousPage simply stays put.
            if (Navigate != null && !String.IsNullOrEmpty(page))
                Navigate(this, new NavigationEventArgs(page));
        }

        public void Update(Rectangle rectangle)
        {
            // Clamps a widget's repaint request to the page bounds before asking the form to
            // invalidate.
            m_owner.Invalidate(Rectangle.Intersect(rectangle, Bounds));
        }

        public void OwnerMouseMove(int x, int y)
        {
            // With drag navigation on, widgets get no move events. The whole page is invalidated
            // so that Draw repaints with the new drag offset.
            if (DragNavigate)
            {
                m_dragState.Move(x, y);
                m_owner.Invalidate(Bounds);
            }
            else
            {
                foreach (var w in Widgets.Values)
                {
                    w.OwnerMouseMove(x, y);
                }
            }
        }

        public void OwnerMouseDown(int x, int y)
        {
            // A drag is started on every press, whatever DragNavigate is, and every widget gets
            // the press; hit testing is left to each widget.
            m_dragState.Start(x, y);

            foreach (var w in Widgets.Values)
            {
                w.OwnerMouseDown(x, y);
            }
        }

        public void OwnerMouseUp(int x, int y)
        {
            // A rightward drag goes to the previous page and a leftward one to the next; any other
            // direction navigates nowhere. Navigate handlers run before the reset and before the
            // widgets see the release.
            if (m_dragState.Direction == DragDirection.Right)
                OnNavigate(PreviousPage);
            else if (m_dragState.Direction == DragDirection.Left)
                OnNavigate(NextPage);

            m_dragState.Reset();

            foreach (var w in Widgets.Values)
            {
                w.OwnerMouseUp(x, y);
            }
        }

        public void Draw(Graphics graphics, Rectangle clipBounds)
        {
            // Only the clip area is repainted. Its source part of the bitmap comes from
            // ScaleSourceRectangle with the form's bounds. At 255 the bitmap is drawn opaque with
            // DrawImage instead of being blended.
            if (BackgroundAlpha < 255)
            {
                graphics.AlphaBlend(BackgroundImage,
                    BackgroundAlpha,
                    clipBounds,
                    BackgroundImage.ScaleSourceRectangle(m_owner.Bounds, clipBounds));
            }
            else
            {
                graphics.DrawImage(BackgroundImage, clipBounds, BackgroundImage.ScaleSourceRectangle(m_owner.Bounds, clipBounds), GraphicsUnit.Pixel);
            }

            // Widgets draw through a canvas built with the current drag delta, in the dictionary's
            // enumeration order.
            Canvas canvas = new Canvas(graphics, m_dragState.DragAxisDelta);

            foreach (var w in Widgets.Values)
            {
                w.Draw(canvas, clipBounds);
            }
        }

        /// <summary>
        /// Forwarded so that each widget stops its timer and its repaint requests; Resume restarts
        /// them.
        /// </summary>
        public virtual void Suspend()
        {
            foreach (var w in Widgets.Values)
            {
                w.Suspend();
            }
        }

        public virtual void Resume()
        {
            foreach (var w in Widgets.Values)
            {
                w.Resume();
            }
        }

        public void Dispose()
        {
            SafeDisposer.SafeDispose(m_backgroundImage);
            // Widgets are disposed and then removed, so the page holds no disposed widgets
            // afterwards.
            SafeDisposer.DisposeAll(Widgets.Values);
            Widgets.Clear();
        }
    }
}
