/*
 * Records which edge each screen's taskbar is on, keyed by screen index. Refresh clears the map
 * and walks every top-level window. Primary and secondary taskbar windows are assigned to the
 * screen holding their top-left corner, then classified by comparing their rectangle with that
 * screen's bounds. Screens with no recorded taskbar report None.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace ObsaDex.Win32
{
	public class TaskbarFinder
	{
		private Dictionary<int, TaskbarSide> _taskbars = new Dictionary<int, TaskbarSide>();

		/// <summary>
		/// Updates the location of the taskbars. NOTE: Must be called after construction and whenever the screen
		/// or taskbar locations change.
		/// </summary>
		public void Refresh()
		{
			_taskbars.Clear();
			User32.EnumWindows(EnumWindowProc, 0);
		}

		private bool EnumWindowProc(int hWnd, int lParam)
		{
			var className = new StringBuilder(250);
			User32.GetClassName(new IntPtr(hWnd), className, className.Capacity);
			string szClassName = className.ToString();
			if (szClassName == "Shell_TrayWnd" || szClassName == "Shell_SecondaryTrayWnd")
			{
				RECT rectWindow = new RECT();
				User32.GetWindowRect(new IntPtr(hWnd), ref rectWindow);
				var screen = Screen.FromPoint(new System.Drawing.Point(rectWindow.Left, rectWindow.Top));
				int idx = (int) ScreenHelper.GetScreenIndexFromScreen(screen);
				var rectScreen = new Rect(rectWindow.Left, rectWindow.Top, rectWindow.Right - rectWindow.Left,
				                          rectWindow.Bottom - rectWindow.Top);
				TaskbarSide side = TaskbarSide.None;
				// A taskbar spanning the full screen height is vertical: Left if it covers the
				// top-left corner, Right if it covers the bottom-right corner. Full width gives
				// Top or Bottom the same way, and anything else stays None.
				if (rectScreen.Height == screen.Bounds.Height)
				{
					if (rectScreen.Contains(screen.Bounds.Left, screen.Bounds.Top))
					{
						side = TaskbarSide.Left;
					}
					else if (rectScreen.Contains(screen.Bounds.Right, screen.Bounds.Bottom))
					{
						side = TaskbarSide.Right;
					}
				}
				else if (rectScreen.Width == screen.Bounds.Width)
				{
					if (rectScreen.Contains(screen.Bounds.Left, screen.Bounds.Top))
					{
						side = TaskbarSide.Top;
					}
					else if (rectScreen.Contains(screen.Bounds.Right, screen.Bounds.Bottom))
					{
						side = TaskbarSide.Bottom;
					}
				}
				// A second taskbar on an already recorded screen index makes Add throw, and the
				// exception is swallowed, so the first one found wins.
				try
				{
					_taskbars.Add(idx, side);
				}
				catch (ArgumentException)
				{
				}
			}

			return true;
		}

		public TaskbarSide GetSideForScreen(int screenIndex)
		{
			if (_taskbars.ContainsKey(screenIndex))
			{
				return _taskbars[screenIndex];
			}
			return TaskbarSide.None;
		}
	}
}
