/*
 * Reads and moves the system cursor through User32, turning the native POINT into a WPF Point and
 * truncating doubles to whole pixels when setting it.
 */
using System.Windows;

namespace ObsaDex.Win32
{
	public static class MouseUtils
	{
		public static Point GetMousePosition()
		{
			POINT pnt = new POINT();
			User32.GetCursorPos(ref pnt);
			return new Point(pnt.x, pnt.y);
		}

		public static void SetMousePosition(int x, int y)
		{
			User32.SetCursorPos(x, y);
		}

		public static void SetMousePosition(Point pt)
		{
			User32.SetCursorPos((int) pt.X, (int) pt.Y);
		}
	}
}
