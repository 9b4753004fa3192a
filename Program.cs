using System;
using System.IO;
using System.Windows.Forms;
using iPhoneUI.Shell;

namespace iPhoneUI {
	static class Program {
		/// <summary>
		/// Opens the shell described by Shell.xml beside the executable on its Home page.
		/// </summary>
		[STAThread]
		static void Main() {
			string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			WidgetHostForm form = new WidgetHostForm(new ShellConfig(Path.Combine(folder, "Shell.xml")));
			// The phone shows the form maximized at the designer's Location (0, 0); a desktop
			// without a window manager ignores the maximize and would cascade the form instead.
			form.StartPosition = FormStartPosition.Manual;
			// The form's paint and mouse handlers read the current page, so it is set first.
			form.GotoPage("Home");
			Application.Run(form);
		}
	}
}
