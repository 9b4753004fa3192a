/*
 * Draws a clock panel: a translucent background image, the current time in a large font and the
 * weekday and date beneath it in the widget's font, redrawn on a one-second timer once an owner is
 * set. The constructor creates the fonts and the image, and OnDispose releases the image and the
 * time font. The file also holds an equality comparer that treats two appointments as one when
 * their start, end, subject and location all match.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using iPhoneUI.Shell;

namespace iPhoneUI.Widgets
{
	public class DateTimeWidget : TextWidget
	{
   	    private Bitmap                  m_background;
		private Font                    m_timeFont;

		public DateTimeWidget()
		{
			Font = ShellConfig.CreateFont(9, FontStyle.Regular);
			// The widget owns this font and the background image, and OnDispose disposes both, so
			// neither should be shared with another widget.
			m_timeFont = ShellConfig.CreateFont(39, FontStyle.Regular);
			m_background = ShellConfig.CreateImage("DateTimeWidget/DateTime.png");
		}

		protected override void OnSetOwner()
		{
			RegisterSystemStateChange(Microsoft.WindowsMobile.Status.SystemProperty.PhoneMessageCount);			
			RegisterSystemStateChange(Microsoft.WindowsMobile.Status.SystemProperty.PhoneVoicemailCount);			
			SetInitialSize(new Size(0, 76));
			// The clock is redrawn every second so that it keeps the time.
			SetUpdateTimer(1000);
			base.OnSetOwner();
		}

		protected override void OnDispose()
		{
			SafeDisposer.SafeDispose(m_background);
			SafeDisposer.SafeDispose(m_timeFont);
			base.OnDispose();
		}

		/// <summary>
		/// Font the widget will draw items in
		/// </summary>
		public Font TimeFont
		{
			get { return m_timeFont; }
			set 
			{ 
				Debug.Assert(value != null);
				// Setting a new font disposes the one held before, so the caller hands ownership
				// of value over to the widget.
				SafeDisposer.SafeDispose(m_timeFont);
				m_timeFont = value; 
			}
		}

		protected override void OnDraw(Canvas canvas, Rectangle clipBounds)
		{
			canvas.AlphaBlend(m_background, 180, ClientArea, Rectangle.FromLTRB(0, 0, m_background.Width, m_background.Height)); // 180 alpha fixes performance problems in emulator

			CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			// The time ignores culture: HH is the 24-hour form, so two minutes past nine in the
			// evening always shows as 21:02.
			string text = DateTime.Now.ToString("HH:mm",CultureInfo.InvariantCulture);

			DateTime date = DateTime.Now.Date;

			// The weekday name and the date follow the current UI culture: the weekday, a comma,
			// then the month name and the day number without padding.
			string dayAndDate = String.Format("{0}, {1}", culture.DateTimeFormat.GetDayName(date.DayOfWeek), date.ToString("MMMM d", culture));

			using (Brush brush = new SolidBrush(ForeColor))
			{
				canvas.DrawString(text, TimeFont, brush, CenterString(text, TimeFont, canvas), Location.Y - 3);
				canvas.DrawString(dayAndDate, Font, brush, CenterString(dayAndDate, Font, canvas), Location.Y + 118);
			}
		}
	}

	class AppointmentEqualityComparer : IEqualityComparer<Microsoft.WindowsMobile.PocketOutlook.Appointment>
	{
		public AppointmentEqualityComparer()
		{
		}

		#region IEqualityComparer<Microsoft.WindowsMobile.PocketOutlook.Appointment> Members

		/// <summary>
		/// Two nulls count as equal and one null as unequal; otherwise the start, end, subject and
		/// location must all match.
		/// </summary>
		public bool Equals(Microsoft.WindowsMobile.PocketOutlook.Appointment a, Microsoft.WindowsMobile.PocketOutlook.Appointment b)
		{
			if (a == null && b == null) return true;
			if (a == null || b == null) return false;
			return a.Start == b.Start && a.End == b.End && a.Subject == b.Subject && a.Location == b.Location;
		}

		public int GetHashCode(Microsoft.WindowsMobile.PocketOutlook.Appointment obj)
		{
			// The hash uses the same four fields as Equals, so equal appointments hash alike; a
			// null obj, Subject or Location makes this throw NullReferenceException, while Equals
			// compares those strings with == and accepts nulls.
			return obj.Start.GetHashCode() ^ obj.End.GetHashCode() ^ obj.Subject.GetHashCode() ^ obj.Location.GetHashCode();
		}

		#endregion
	}
}
