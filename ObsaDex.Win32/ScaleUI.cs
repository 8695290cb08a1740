/*
 * Converts coordinates, sizes, rectangles and transforms between device-independent points and
 * physical pixels, using a per-axis ratio of the desktop DPI to the 96 DPI baseline. The static
 * constructor reads the DPI once, and later display changes are picked up only if
 * InitializeToCurrentDPI or ScaleUISetup runs again. Point-to-pixel methods multiply by the ratio,
 * and pixel-to-point methods divide by it.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;

namespace ObsaDex.Win32
{
	public static class ScaleUI
	{
		/// <summary>
		/// X holds the horizontal scale factor and Y the vertical one; both are 1.0 at 96 DPI.
		/// </summary>
		private static Point _scaleUI;

		static ScaleUI()
		{
			InitializeToCurrentDPI();
		}

		public static void InitializeToCurrentDPI()
		{
			var desktopWnd = User32.GetDesktopWindow();
			var desktopDc = User32.GetDC(desktopWnd);

			ScaleUISetup(GDI32.GetDeviceCaps(desktopDc, GDI32.DeviceCap.LOGPIXELSX),
				GDI32.GetDeviceCaps(desktopDc, GDI32.DeviceCap.LOGPIXELSY));

			// The desktop DC is released once both axes have been read.
			User32.ReleaseDC(desktopWnd, desktopDc);
		}

		public static void ScaleUISetup(double logPixelsX, double logPixelsY)
		{
			// For example, 144 logical pixels per inch gives 144/96 = 1.5, so 100 points become
			// 150 pixels.
			_scaleUI.X = logPixelsX/96.0;
			_scaleUI.Y = logPixelsY/96.0;
		}

		public static double ConvertPointToPixelX(double x)
		{
			return x*_scaleUI.X;
		}

		public static double ConvertPointToPixelY(double y)
		{
			return y*_scaleUI.Y;
		}

		public static double ConvertPixelToPointX(double x)
		{
			return x/_scaleUI.X;
		}

		public static double ConvertPixelToPointY(double y)
		{
			return y/_scaleUI.Y;
		}

		public static Point ConvertPointsToPixels(Point point)
		{
			return new Point(point.X*_scaleUI.X, point.Y*_scaleUI.Y);
		}

		public static Size ConvertPointsToPixels(Size size)
		{
			return new Size(size.Width*_scaleUI.X, size.Height*_scaleUI.Y);
		}

		public static void ConvertPixelsToPoints(ref Point point)
		{
			point.X /= _scaleUI.X;
			point.Y /= _scaleUI.Y;
		}

		public static void ConvertPointsToPixels(ref Rect rect)
		{
			rect.X *= _scaleUI.X;
			rect.Y *= _scaleUI.Y;
			rect.Width *= _scaleUI.X;
			rect.Height *= _scaleUI.Y;
		}

		public static Rectangle ConvertPixelsToPoints(Rectangle rect)
		{
			// Each component is rounded to an integer, so at a 1.5 scale a 151-pixel width becomes
			// round(100.67) = 101 points.
			return new Rectangle(
				(int) System.Math.Round(rect.X/_scaleUI.X),
				(int) System.Math.Round(rect.Y/_scaleUI.Y),
				(int) System.Math.Round(rect.Width/_scaleUI.X),
				(int) System.Math.Round(rect.Height/_scaleUI.Y));
		}

		public static Rect ConvertPixelsToPoints(Rect rect)
		{
			return new Rect(
				rect.X/_scaleUI.X,
				rect.Y/_scaleUI.Y,
				rect.Width/_scaleUI.X,
				rect.Height/_scaleUI.Y);
		}

		public static Transform PointToPixelTransform
		{
			get { return new ScaleTransform(_scaleUI.X, _scaleUI.Y); }
		}

		public static Transform PixelToPointTransform
		{
			get { return new ScaleTransform(1/_scaleUI.X, 1/_scaleUI.Y); }
		}
	}
}
