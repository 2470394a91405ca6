using System.Windows.Forms;

namespace Anagrams
{
	/// <summary>
	/// Runs a MethodCallInvoker on the control's own thread and returns once it has run.
	/// </summary>
	public class ControlInvoker
	{
		Control control;

		public ControlInvoker(Control controlVal)
		{
			control = controlVal;
		}

		public void Invoke(MethodCallInvoker method, params object[] args)
		{
			control.Invoke(method, new object[] { args });
		}
	}
}
