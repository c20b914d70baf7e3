/*
 * Shows the system print setup dialog for a PrinterSettings object and writes the user's choices
 * back to it. RunDialog passes the settings' DEVMODE and DEVNAMES handles to PrintDlg and installs
 * HookProc as the setup hook. HookProc rearranges the dialog once, as it initialises, according to
 * the Show flags, so those flags must be set before the dialog is shown. GetPortNames stands apart
 * and lists the port names the print spooler reports.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
	#region PrintSetupDialog

	internal class PrintSetupDialog : CommonDialog
	{
		/// <summary>
		/// Must be non-null before the dialog runs, because RunDialog reads its device handles and
		/// overwrites them.
		/// </summary>
		private PrinterSettings printerSettings;
		private bool showNetwork = true;
		private bool showHelp;
		private bool showPaperSetting = true;
		/// <summary>
		/// Defaults to false, so HookProc hides the orientation controls unless a caller turns this
		/// on.
		/// </summary>
		private bool showOrientationSetting = false;

		#region Properties
		public PrinterSettings PrinterSettings
		{
			get { return printerSettings; }
			set { printerSettings = value; }
		}

		public bool ShowHelp
		{
			get { return showHelp; }
			set { showHelp = value; }
		}

		public bool ShowNetwork
		{
			get { return showNetwork; }
			set { showNetwork = value; }
		}

		public bool ShowPaperSetting
		{
			get { return showPaperSetting; }
			set { showPaperSetting = value; }
		}

		public bool ShowOrientationSetting
		{
			get { return showOrientationSetting; }
			set { showOrientationSetting = value; }
		}
		#endregion

		/// <summary>
		/// Restores only the printer settings and the network and help flags; the paper and
		/// orientation flags keep their current values.
		/// </summary>
		public override void Reset()
		{
			printerSettings = null;
			showNetwork = true;
			showHelp = false;
		}

		protected override bool RunDialog(IntPtr hwndOwner)
		{
			bool result = false;
			Win32Native.PRINTDLG pd = new Win32Native.PRINTDLG();
			// The settings object hands out global-memory handles holding its DEVMODE and
			// DEVNAMES; the dialog starts from these and may replace them.
			pd.hDevMode = printerSettings.GetHdevmode();
			pd.hDevNames = printerSettings.GetHdevnames();
			pd.lStructSize = Marshal.SizeOf(typeof(Win32Native.PRINTDLG));
			// PD_PRINTSETUP | PD_RETURNIC | PD_ENABLESETUPHOOK
			pd.Flags = 0x2240;
			if (showHelp) pd.Flags |= Win32Native.PD_SHOWHELP;
			if (!showNetwork) pd.Flags |= Win32Native.PD_NONETWORKBUTTON;
			pd.hwndOwner = hwndOwner;
			pd.hInstance = IntPtr.Zero;
			pd.hDC = IntPtr.Zero;
			pd.hPrintTemplate = IntPtr.Zero;
			pd.hSetupTemplate = IntPtr.Zero;
			pd.lCustData = IntPtr.Zero;
			pd.lpfnPrintHook = null;
			// This hook lets HookProc hide and move controls; the setup-hook bit in Flags makes
			// the dialog call it.
			pd.lpfnSetupHook = new Win32Native.WndProc(HookProc);
			pd.nCopies = 1;
			pd.nFromPage = 0;
			pd.nMaxPage = 0;
			pd.nMinPage = 0;
			pd.nToPage = 0;
			pd.lpPrintTemplateName = null;
			pd.lpSetupTemplateName = null;
			try
			{
				result = Win32Native.PrintDlg(ref pd);
				if (result)
				{
					// The handles are copied back only when the user confirms; on cancel the
					// settings object keeps its old values.
					printerSettings.SetHdevmode(pd.hDevMode);
					printerSettings.SetHdevnames(pd.hDevNames);
				}
			}
			finally
			{
				if (pd.hDevNames != IntPtr.Zero) Marshal.FreeHGlobal(pd.hDevMode);
				if (pd.hDevNames != IntPtr.Zero) Marshal.FreeHGlobal(pd.hDevNames);
			}
			return result;
		}

		protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
		{
			// All layout changes happen once, before the dialog first appears; every message,
			// including this one, is still passed to the base hook.
			if (msg == Win32Native.WM_INITDIALOG)
			{
				if (!showPaperSetting)
				{
					IntPtr ok = Win32Native.GetDlgItem(hWnd, 1);
					IntPtr cancel = Win32Native.GetDlgItem(hWnd, 2);
					IntPtr help = Win32Native.GetDlgItem(hWnd, 1038);
					IntPtr network = Win32Native.GetDlgItem(hWnd, 1037);
					IntPtr static1 = Win32Native.GetDlgItem(hWnd, 1073);


					Win32Native.RECT rect;
					Win32Native.RECT rect0;
					Win32Native.RECT rect1;
					Win32Native.POINT p;
					Win32Native.GetWindowRect(ok, out rect0);
					Win32Native.GetWindowRect(hWnd, out rect);
					// d is the screen-space gap from the OK button's bottom to the dialog's
					// bottom, so the shrunken dialog keeps the same margin below its buttons.
					int d = rect.bottom - rect0.bottom;

					Win32Native.GetWindowRect(static1, out rect1);
					p.x = rect1.left;
					p.y = rect1.top;
					// The top of control 1073, in dialog client coordinates, becomes the new y for
					// each button.
					Win32Native.MapWindowPoints(IntPtr.Zero, hWnd, ref p, 1);
					Win32Native.MapWindowPoints(IntPtr.Zero, hWnd, ref rect0, 2);
					Win32Native.MoveWindow(ok, rect0.left, p.y, rect0.right - rect0.left, rect0.bottom - rect0.top, true);

					Win32Native.GetWindowRect(cancel, out rect0);
					Win32Native.MapWindowPoints(IntPtr.Zero, hWnd, ref rect0, 2);
					Win32Native.MoveWindow(cancel, rect0.left, p.y, rect0.right - rect0.left, rect0.bottom - rect0.top, true);

					if (showHelp)
					{
						Win32Native.GetWindowRect(help, out rect0);
						Win32Native.MapWindowPoints(IntPtr.Zero, hWnd, ref rect0, 2);
						Win32Native.MoveWindow(help, rect0.left, p.y, rect0.right - rect0.left, rect0.bottom - rect0.top, true);
					}
					if (showNetwork)
					{
						Win32Native.GetWindowRect(network, out rect0);
						Win32Native.MapWindowPoints(IntPtr.Zero, hWnd, ref rect0, 2);
						Win32Native.MoveWindow(network, rect0.left, p.y, rect0.right - rect0.left, rect0.bottom - rect0.top, true);
					}
					Win32Native.GetWindowRect(ok, out rect0);
					// The new height is the OK button's new screen bottom plus d, minus the dialog
					// top. For example, top 100, old bottom 500 and old OK bottom 470 give d = 30;
					// if the OK bottom moves to 300, the height becomes 230.
					Win32Native.MoveWindow(hWnd, rect.left, rect.top, rect.right - rect.left, rect0.bottom + d - rect.top, true);

					// Once the layout is set, these controls are hidden, and the last two are also
					// disabled.
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1073), 0);
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1089), 0);
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1090), 0);
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1137), 0);
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1138), 0);
					Win32Native.EnableWindow(Win32Native.GetDlgItem(hWnd, 1137), false);
					Win32Native.EnableWindow(Win32Native.GetDlgItem(hWnd, 1138), false);
				}
				// Because showOrientationSetting starts false, this block runs by default even
				// when paper settings are shown.
				if ((!showPaperSetting) || (!showOrientationSetting))
				{
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1072), 0);
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1084), 0);
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1056), 0);
					Win32Native.ShowWindow(Win32Native.GetDlgItem(hWnd, 1057), 0);
					Win32Native.MoveWindow(Win32Native.GetDlgItem(hWnd, 1084), 0, 0, 0, 0, true);

					Win32Native.EnableWindow(Win32Native.GetDlgItem(hWnd, 1056), false);
					Win32Native.EnableWindow(Win32Native.GetDlgItem(hWnd, 1057), false);
				}
			}
			return base.HookProc(hWnd, msg, wparam, lparam);
		}

		public static string[] GetPortNames()
		{
			string[] ports = null;
			int cbBuf;
			int pcReturned;
			int level = 1;
			// A first call with no buffer and size 0 only reports, in cbBuf, the byte count
			// needed.
			Win32Native.EnumPorts(Win32Native.NULL, level, null, 0, out cbBuf, out pcReturned);

			byte[] pPorts = new byte[cbBuf];
			// The buffer is pinned so element addresses taken from it stay valid while the
			// PORT_INFO_1 records are read.
			GCHandle pinHandle = GCHandle.Alloc(pPorts, GCHandleType.Pinned);
			try
			{
				Win32Native.EnumPorts(Win32Native.NULL, level, pPorts, cbBuf, out cbBuf, out pcReturned);

				Type portInfoType = typeof(Win32Native.PORT_INFO_1);
				int offset = 0;
				int increment = Marshal.SizeOf(portInfoType);
				ports = new string[pcReturned];
				// After the decrement the loop bound is inclusive, so it still visits pcReturned
				// records, spaced one struct size apart.
				pcReturned--;
				for (int index = 0; index <= pcReturned; index++)
				{
					IntPtr temp = Marshal.UnsafeAddrOfPinnedArrayElement(pPorts, offset);
					Win32Native.PORT_INFO_1 pi1 = (Win32Native.PORT_INFO_1)Marshal.PtrToStructure(temp, portInfoType);
					ports[index] = pi1.pName;
					offset += increment;
				}
				return ports;
			}
			finally
			{
				pinHandle.Free();
			}
		}
	}

	#endregion
}
