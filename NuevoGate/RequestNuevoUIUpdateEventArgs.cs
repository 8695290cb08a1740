/*
 * Signals a redraw request; it carries no data.
 */
using System;

namespace WPFTimeline.Interfaces
{
	public class RequestNuevoUIUpdateEventArgs : EventArgs
	{
	}
}
