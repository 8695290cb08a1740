/*
 * P/Invoke declarations for gdi32.dll and the values they take: read screen DPI, make a memory DC
 * with a DIB section, copy pixels into it with BitBlt, read single pixels and free the handles.
 */
using System;
using System.Runtime.InteropServices;

namespace ObsaDex.Win32
{
	public static class GDI32
	{
		public enum DeviceCap
		{
			LOGPIXELSX = 88,
			LOGPIXELSY = 90
		}

		public enum BI : uint
		{
			BI_RGB = 0
		}

		public enum BMIColorFormat : uint
		{
			DIB_RGB_COLORS = 0
		}

		[Flags]
		public enum RasterOp : uint
		{
			/// <summary>
			/// CAPTUREBLT, combined with SRCCOPY, also copies layered windows drawn over the
			/// source.
			/// </summary>
			SRCCOPY = 0x00CC0020,
			CAPTUREBLT = 0x40000000
		}

		// BITMAPINFOHEADER followed by bmiColors[1]
		[StructLayout(LayoutKind.Sequential)]
		public struct BITMAPINFO
		{
			/// <summary>
			/// The header's own size in bytes; BITMAPINFOHEADER is 40 bytes, and bmiColors after it
			/// is not part of it.
			/// </summary>
			public uint biSize;
			public int biWidth;
			/// <summary>
			/// A negative height makes a top-down DIB; a positive one is bottom-up.
			/// </summary>
			public int biHeight;
			public ushort biPlanes;
			public ushort biBitCount;
			public uint biCompression;
			public uint biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public uint biClrUsed;
			public uint biClrImportant;
			public uint bmiColors;
		}

		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		/// <summary>
		/// ppvBits receives the DIB's pixel memory, which the returned bitmap owns until
		/// DeleteObject.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO pbmi, BMIColorFormat usage, ref IntPtr ppvBits,
		                                             IntPtr hSection, uint offset);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, RasterOp rop);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(IntPtr ho);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern uint GetPixel(IntPtr hdc, int x, int y);
	}
}
