using System;
using System.Windows.Forms;
namespace Init.AI
{
	public static class FormUtils
	{
		/// <summary>
		/// Runs the action on the thread that owns the control.
		/// </summary>
		public static void InvokeDele(Control control, Action action)
		{
			if (control.InvokeRequired)
			{
				control.Invoke(action);
			}
			else
			{
				action();
			}
		}
	}
}
