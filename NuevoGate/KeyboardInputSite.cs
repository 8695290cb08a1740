/*
 * Connects a hosted WPF keyboard sink to a native container window so that Tab navigation can
 * leave the WPF content. The sink and the container pointer are fixed at construction. When WPF
 * runs out of tab stops, OnNoMoreTabStops reads the container's window handle from the native
 * object and moves Win32 focus to the neighbouring tab stop in the parent dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

internal class KeyboardInputSite : IKeyboardInputSite
{
	public virtual IKeyboardInputSink Sink
	{
		get
		{
			return this._Sink;
		}
	}

	public virtual void Unregister()
	{
	}

	// Tabbing leaves the WPF content: focus the container's next (or previous) tab stop in its parent dialog.
	public virtual unsafe bool OnNoMoreTabStops(TraversalRequest request)
	{
		// Up and Left count as backwards, like Previous; every other direction, including Next,
		// Down and Right, searches forward.
		bool previous = request.FocusNavigationDirection == FocusNavigationDirection.Previous || request.FocusNavigationDirection == FocusNavigationDirection.Up || request.FocusNavigationDirection == FocusNavigationDirection.Left;
		IntPtr hwnd = *(IntPtr*)((byte*)this._ContainerWnd + CWndHwndOffset);
		IntPtr next = GetNextDlgTabItem(GetParent(hwnd), hwnd, previous);
		// Returning false tells WPF that focus stays inside, which happens when the dialog reports
		// no other tab stop or hands back this same window.
		if (next == IntPtr.Zero || next == hwnd)
		{
			return false;
		}
		SetFocus(next);
		return true;
	}

	// CWnd::m_hWnd in the x64 MFC layout
	private const int CWndHwndOffset = 0x40;

	[DllImport("user32.dll")]
	private static extern IntPtr GetParent(IntPtr hWnd);

	[DllImport("user32.dll")]
	private static extern IntPtr GetNextDlgTabItem(IntPtr hDlg, IntPtr hCtl, bool bPrevious);

	[DllImport("user32.dll")]
	private static extern IntPtr SetFocus(IntPtr hWnd);

	public unsafe KeyboardInputSite(IKeyboardInputSink sink, CWnd* containerWnd)
	{
		this._Sink = sink;
		this._ContainerWnd = containerWnd;
	}

	private IKeyboardInputSink _Sink;

	private unsafe CWnd* _ContainerWnd;
}
