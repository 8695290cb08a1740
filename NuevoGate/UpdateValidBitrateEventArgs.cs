/*
 * Carries one int bitrate for the UpdateValidBitrate event.
 */
using System;

namespace WPFTimeline.Interfaces
{
	public class UpdateValidBitrateEventArgs : EventArgs
	{
		public int ValidBitrate { get; set; }
	}
}
