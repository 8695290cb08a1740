/*
 * The events through which an INuevo reports to its UI: the initial display mode and bundles,
 * redraw requests, valid sizes and bitrate, caption proportion and controller height; embed sizes
 * reuse the size args.
 */
using System;

namespace WPFTimeline.Interfaces
{
	public interface INuevo
	{
		event EventHandler<InitNuevoUIEventArgs> InitNuevoUI;

		event EventHandler<RequestNuevoUIUpdateEventArgs> RequestNuevoUIUpdate;

		event EventHandler<UpdateValidDimensionsEventArgs> UpdateValidDimensions;

		event EventHandler<UpdateValidBitrateEventArgs> UpdateValidBitrate;

		event EventHandler<UpdateValidDimensionsEventArgs> UpdateValidEmbedDimensions;

		event EventHandler<UpdateCaptionBarAreaProportionEventArgs> UpdateCaptionBarAreaProportion;

		event EventHandler<UpdateControllerHeightEventArgs> UpdateControllerHeight;
	}
}
