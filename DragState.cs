using System;
using System.Drawing;

namespace iPhoneUI
{
    /// <summary>
    /// Tracks a drag from the point where it started. The delta stays empty until the move passes
    /// StartThreshold, and holds only the constrained axis; Direction is None until the move
    /// passes CommitThreshold.
    /// </summary>
    class DragState
    {
        private Point m_start;
        private Point m_delta;
        private bool m_started;

        public int StartThreshold { get; set; }
        public int CommitThreshold { get; set; }
        public DragAxis ContraintAxis { get; set; }

        public Point DragAxisDelta
        {
            get { return m_delta; }
        }

        public DragDirection Direction
        {
            get
            {
                if (Math.Max(Math.Abs(m_delta.X), Math.Abs(m_delta.Y)) <= CommitThreshold)
                    return DragDirection.None;

                if (Math.Abs(m_delta.X) >= Math.Abs(m_delta.Y))
                    return m_delta.X < 0 ? DragDirection.Left : DragDirection.Right;

                return m_delta.Y < 0 ? DragDirection.Up : DragDirection.Down;
            }
        }

        public void Start(int x, int y)
        {
            m_start = new Point(x, y);
            m_delta = Point.Empty;
            m_started = true;
        }

        public void Move(int x, int y)
        {
            // A move without a press is a hover and is not a drag.
            if (!m_started)
                return;

            int dx = (ContraintAxis & DragAxis.Horizontal) != 0 ? x - m_start.X : 0;
            int dy = (ContraintAxis & DragAxis.Vertical) != 0 ? y - m_start.Y : 0;

            if (Math.Max(Math.Abs(dx), Math.Abs(dy)) > StartThreshold)
                m_delta = new Point(dx, dy);
            else
                m_delta = Point.Empty;
        }

        public void Reset()
        {
            m_started = false;
            m_delta = Point.Empty;
        }
    }
}
