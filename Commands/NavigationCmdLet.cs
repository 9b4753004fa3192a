/*
 * A command that navigates its owner to a named page; Owner must be set before Execute, and
 * IsValid always reports true.
 */
using System.Diagnostics;

namespace iPhoneUI.Commands
{
	public class NavigationCmdLet : ICmdLet
	{
		string m_Page;
		IWidgetOwner m_Owner;

		public NavigationCmdLet()
		{
		}

		public string Page
		{
			set { m_Page = value; }
			get { return m_Page; }
		}

		public IWidgetOwner Owner
		{
			set { m_Owner = value; }
			get { return m_Owner; }
		}

		public bool IsValid
		{
			get { return true; }
		}

		public void Execute()
		{
			// The assert only fires in debug builds; a null Owner in release throws on the next
			// line.
			Debug.Assert(Owner != null);
			Owner.GotoPage(this.Page);
		}
	}
}
