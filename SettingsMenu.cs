using System.Windows.Forms;

namespace iPhoneUI {
	/// <summary>
	/// The settings menu that the Options shortcut shows.
	/// </summary>
	public class SettingsMenu : Form {
		public SettingsMenu() {
			Text = "Settings";
		}
	}
}
