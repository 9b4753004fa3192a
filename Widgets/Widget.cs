/*
 * Base class for a drawable element of a page. A widget keeps a client area, an owner that
 * repaints for it, an optional repaint timer and system-state subscriptions, plus decorations:
 * child widgets that lay out against its client area and draw after it. Changing the location,
 * size or client area re-runs Layout, which passes the new area to each decoration. Timer ticks
 * and state changes call Update, which asks the owner to repaint unless the widget is suspended.
 * Draw clips to the client area and calls the derived OnDraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using iPhoneUI;
using System.Diagnostics;
using Microsoft.WindowsMobile.Status;

namespace iPhoneUI.Widgets
{
    public abstract class Widget : IDisposable
    {
        /// <summary>
        /// Set by SetOwner and cleared by Dispose. Update and SetInitialSize need it to be set.
        /// </summary>
        private IWidgetOwner m_owner;
        private Rectangle m_clientArea;
        private Timer m_timer;
        /// <summary>
        /// Kept so that OnDispose can dispose every subscription; the list is created on the first
        /// registration.
        /// </summary>
        private List<SystemState> m_stateChangeNotifications;
        /// <summary>
        /// While this is true, Update requests no repaint.
        /// </summary>
        private bool m_suspended;

        protected abstract void OnDraw(Canvas canvas, Rectangle clipBounds);

        protected Widget()
        {
            Decorations = new List<Widget>();
            SnapStyle = SnapStyle.None;
        }

        public SnapStyle SnapStyle { get; set; }

        public IWidgetOwner Owner { get { return m_owner; } }
        
        public Point Location
        {
            get
            {
                return m_clientArea.Location;
            }

            set
            {
                // Layout runs only on a real change, so assigning the same value does not lay out
                // the decorations again.
                if (m_clientArea.Location != value)
                {
                    m_clientArea.Location = value;
                    Layout();
                }
            }
        }

        public Size Size
        {
            get
            {
                return m_clientArea.Size;
            }

            set
            {
                if (m_clientArea.Size != value)
                {
                    m_clientArea.Size = value;
                    Layout();
                }
            }
        }

        public Rectangle ClientArea
        {
            get
            {
                return m_clientArea;
            }

            set
            {
                if (m_clientArea != value)
                {
                    m_clientArea = value;
                    Layout();
                }
            }
        }

        public IList<Widget> Decorations { get; set; }

        public void SetOwner(IWidgetOwner owner)
        {         
            Debug.Assert(owner != null);

            m_owner = owner;
            OnSetOwner();
        }

        public void Resize(Size size)
        {
            // Keeps the location and replaces the size through ClientArea, so Layout runs once.
            ClientArea = new Rectangle(Location.X, Location.Y, size.Width, size.Height);
        }

        protected void SetInitialSize(Size size)
        {
            // Writes the field directly, scaled by the owner, so no Layout runs; Owner must
            // already be set.
            m_clientArea.Size = Owner.ScaleSize(size);
        }

        protected virtual void OnSetOwner()
        {
            // Decorations share this widget's owner, and each passes it on to its own decorations.
            foreach (Widget w in Decorations)
            {
                w.SetOwner(Owner);
            }
        }

        protected void RegisterSystemStateChange(SystemProperty property)
        {
            if (m_stateChangeNotifications == null)
                m_stateChangeNotifications = new List<SystemState>();

            // Each call adds a new subscription, so registering the same property twice gives two
            // change callbacks.
            SystemState state = new SystemState(property, true);
            state.Changed += new ChangeEventHandler(state_Changed);

            m_stateChangeNotifications.Add(state);
        }

        void state_Changed(object sender, ChangeEventArgs args)
        {            
            OnSystemStateChanged((SystemState)sender, args.NewValue);
        }

        protected virtual void OnSystemStateChanged(SystemState property, object newValue)
        {
            // By default a state change only asks for a repaint.
            Update();
        }

        public virtual void OwnerMouseMove(int x, int y)
        {
        }

        public virtual void OwnerMouseDown(int x, int y)
        {
        }

        public virtual void OwnerMouseUp(int x, int y)
        {
        }

        public virtual void Suspend()
        {
            m_suspended = true;

            if (m_timer != null)
                m_timer.Enabled = false;
        }

        public virtual void Resume()
        {
            m_suspended = false;
            if (m_timer != null)
                m_timer.Enabled = true;
        }

        public virtual void LayoutAsDecoration(Rectangle reference)
        {
        }

        public void SetUpdateTimer(int period)
        {
            // The old timer is unhooked and disposed before it is replaced. The period is the
            // Windows Forms timer interval in milliseconds.
            if (m_timer != null)
                m_timer.Tick -= new EventHandler(m_timer_Tick);

            SafeDisposer.SafeDispose(m_timer);

            m_timer = new Timer();
            m_timer.Interval = period;
            m_timer.Tick += new EventHandler(m_timer_Tick);
            // Resume starts the new timer and also clears the suspended flag, so this call
            // restarts a suspended widget.
            Resume();
        }

        void m_timer_Tick(object sender, EventArgs e)
        {
            Update();
        }
        
        protected void Update()
        {
            if(!m_suspended)
                Owner.Update(ClientArea); // This calls the owner and schedules an update for the widget bounds
        }

        // Layout the object based on the XxxStyle for Horz and Vert layout
        protected virtual void Layout()
        {
            foreach (Widget w in Decorations)
            {
                // Each decoration lays itself out against this widget's client area; the base
                // LayoutAsDecoration does nothing.
                w.LayoutAsDecoration(ClientArea);
            }
        }

        public bool HitTest(int x, int y)
        {
            // Rectangle.Contains includes the left and top edges but not the right and bottom
            // ones. For (0, 0, 10, 10), the point (9, 9) hits and (10, 10) misses.
            return m_clientArea.Contains(x, y);
        }

        public bool HitTest(Point point)
        {
            return m_clientArea.Contains(point);
        }

        protected int CenterOn(int length, int target)
        {
            // Uses integer division: a length of 31 centred on 100 gives 100 - 15 = 85.
            return target - length / 2;
        }

        public void Dispose()
        {
            OnDispose();
            // The owner is cleared only after OnDispose, so overrides can still use it.
            m_owner = null;
        }

        public void Draw(Canvas canvas, Rectangle clipBounds)
        {
            try
            {
                // OnDraw receives only the overlap of the client area with the clip.
                if (ClientArea.IntersectsWith(clipBounds))            
                    OnDraw(canvas, Rectangle.Intersect(ClientArea, clipBounds));

                // Decorations are drawn after the widget, so they paint over it.
                foreach (var w in Decorations.Where(w => w.ClientArea.IntersectsWith(clipBounds)))
                {
                    w.Draw(canvas, Rectangle.Intersect(w.ClientArea, clipBounds));
                }
            }
            catch (Exception e)
            {
                // An exception skips the remaining decorations. The message goes to debug output,
                // and the client area is outlined in red instead of showing its content.
                Debug.Write(e.Message);
                using (Pen p = new Pen(Color.Red))
                {
                    canvas.DrawRectangle(p, ClientArea);
                }
            }
        }

        protected virtual void OnDispose()
        {
            // Overrides should call this base method so that the timer, the state subscriptions
            // and the decorations are released. Decorations dispose their own decorations in turn,
            // and the list is emptied.
            if (m_timer != null)
                m_timer.Tick -= new EventHandler(m_timer_Tick);

            if (m_stateChangeNotifications != null)
                SafeDisposer.DisposeAll(m_stateChangeNotifications);
            
            SafeDisposer.SafeDispose(m_timer);
            SafeDisposer.DisposeAll(Decorations);
            Decorations.Clear();
        }
    }
}
