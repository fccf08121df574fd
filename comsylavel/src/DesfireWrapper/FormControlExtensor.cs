/*
 * When off the control's UI thread, queues the delegate there and returns true; on it, returns
 * false.
 */
using System;
using System.Windows.Forms;

namespace com.sylavel.DesfireWrapper
{
	public static class FormControlExtensor
	{
		public static bool BeginInvokeIfRequired (this Control control, Delegate invoker, params object [] parametros)
		{
			if (control.InvokeRequired) {
				control.BeginInvoke (invoker, parametros);
				return true;
			}

			return false;
		}
	}

}
