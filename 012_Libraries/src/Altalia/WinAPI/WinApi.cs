/*
 * Declares the gdi32 structures and functions that the native draw buffers call through P/Invoke:
 * a bitmap header for handing raw pixels to SetDIBitsToDevice, memory device contexts, BitBlt
 * copies and clip regions.
 */
using System;
using System.Runtime.InteropServices;

namespace Altalia.WinAPI
{
	/// <summary>
	/// The gdi32 calls of the native draw buffers. They exist on Windows only; under Mono the
	/// GDI+ buffer is used instead.
	/// </summary>
	public static class WinApi
	{
		/// <summary>
		/// Sequential layout keeps these fields in the native header order, so none may be moved or
		/// retyped; bihSize holds the header's size, 40 bytes for these fields.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct BITMAPINFOHEADER
		{
			public int bihSize;
			public int bihWidth;
			public int bihHeight;
			public short bihPlanes;
			public short bihBitCount;
			public int bihCompression;
			public int bihSizeImage;
			public int bihXPelsPerMeter;
			public int bihYPelsPerMeter;
			public int bihClrUsed;
			public int bihClrImportant;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct BITMAPINFO
		{
			public BITMAPINFOHEADER biHeader;
			/// <summary>
			/// Marshalled inline as one colour entry right after the header, where the native
			/// structure puts its colour table.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public uint[] biColors;
		}

		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, uint rop);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Copies the DC's clip region into hrgn, which must already be a region handle such as one
		/// from CreateRectRgn; 0 means the DC has no clip region.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);

		[DllImport("gdi32.dll")]
		public static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern int SetDIBitsToDevice(IntPtr hdc, int xDest, int yDest, int width, int height, int xSrc, int ySrc,
			int startScan, int scanLines, IntPtr bits, ref BITMAPINFO bmi, uint colorUse);
	}
}
