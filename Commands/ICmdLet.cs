/*
 * Defines a command that reports whether it can run and runs it.
 */
namespace iPhoneUI.Commands
{
	public interface ICmdLet
	{
		bool IsValid { get; }
		void Execute();
	}
}
