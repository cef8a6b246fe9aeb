/*
 * Carries out UI requests. Log, XML and help views run commands created by the factory, while
 * restarting and the reconciliation dialog go through the app. Static helpers show a progress
 * window without blocking the caller, keep menus from opening right-aligned, and bring a window to
 * the foreground through Win32 calls.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Dk.Zentevia.Tax.SAPro.Command;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
	internal class Ui : IUi
	{
		private readonly ICommandFactory _commandFactory;
		private readonly ISaProApp _saProApp;

		public Ui(ISaProApp saProApp, ICommandFactory commandFactory)
		{
			_saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
			_commandFactory = commandFactory ?? throw new ArgumentNullException(nameof(commandFactory));
		}

		public void ShowLogView()
		{
			var command = _commandFactory.CreateLogViewCommand();
			command.Execute();
		}

		public void ShowXmlView()
		{
			var command = _commandFactory.CreateXmlViewCommand();
			command.Execute();
		}

		public void RestartWithOtherPerson()
		{
			_saProApp.RestartWithOtherPerson();
		}

		public void ShowAfstemningWindowAsDialog(Window owner)
		{
			// The window is resolved through the app, owned by the given window and shown modally,
			// so this call returns only after it closes.
			var window = _saProApp.GetInstance<AfstemningWindow>();
			window.Owner = owner;
			window.ShowDialog();
		}

		public void ShowHelp()
		{
			var command = _commandFactory.CreateHelpCommand();
			command.Execute();
		}

		/// <summary>
		/// Returns at once with the window, which the caller closes when the work ends. The modal
		/// loop runs later, inside a dispatcher call queued from a pool thread.
		/// </summary>
		internal static ProgressBarWindow ShowProgressBarUnblocking(string caption, Window owner)
		{
			var progressBar = new ProgressBarWindow(caption) { Owner = owner };
			// ShowDialog blocks the invoking dispatcher call, so the background thread stays
			// occupied until the dialog closes. A window the caller closed first is not shown.
			var closed = false;
			progressBar.Closed += (sender, e) => closed = true;
			Task.Run(() => { Application.Current.Dispatcher.Invoke(() => { if (!closed) progressBar.ShowDialog(); }); });
			return progressBar;
		}

		internal static class WindowUtilities
		{
			[DllImport("user32.dll", SetLastError = true)]
			public static extern IntPtr SetForegroundWindow(IntPtr hWnd);

			[DllImport("user32.dll")]
			public static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

			[DllImport("user32.dll")]
			public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

			[DllImport("user32.dll", SetLastError = true)]
			public static extern bool MoveWindow(IntPtr hwnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

			[DllImport("user32.dll")]
			static extern IntPtr GetForegroundWindow();

			public static void EnsureWindowMenusShowupAlignedWithWindow()
			{
				// Reads WPF's private static field that backs MenuDropAlignment. If the field is
				// missing, the lookup gives null and the setting is never changed.
				var menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);

				EnsureMenuDropAlignmentIsFalse();

				// The fix is reapplied after every static property change, so a system setting
				// change that restores right alignment is undone again.
				SystemParameters.StaticPropertyChanged += (sender, e) => { EnsureMenuDropAlignmentIsFalse(); };

				void EnsureMenuDropAlignmentIsFalse()
				{
					// Writing false to the backing field makes MenuDropAlignment report false, so
					// drop-down menus open left-aligned with their item.
					if (SystemParameters.MenuDropAlignment && menuDropAlignmentField != null)
						menuDropAlignmentField.SetValue(null, false);
				}
			}

			public static void ActivateWindow(Window window)
			{
				var interopHelper = new WindowInteropHelper(window);
				// EnsureHandle creates the native window handle even when the window has not been
				// shown yet.
				var hWnd = interopHelper.EnsureHandle();
				
				// Passing IntPtr.Zero asks only for the thread id and skips the process id.
				var foreThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
				var appThread = GetWindowThreadProcessId(hWnd, IntPtr.Zero);

				// Windows can refuse SetForegroundWindow from a thread that does not own the
				// current foreground window. Attaching the two threads' input briefly lets the
				// call take effect, and detaching afterwards restores separate input.
				if (foreThread != appThread)
				{
					AttachThreadInput(foreThread, appThread, true);
					SetForegroundWindow(hWnd);
					AttachThreadInput(foreThread, appThread, false);
				}
				else
				{
					SetForegroundWindow(hWnd);
				}
			}
		}
	}
}
