/*
 * A WPF page that subscribes to all seven INuevo events when it is constructed and shows each
 * report as text in its own TextBlock, stacked in one StackPanel. Each handler only rewrites its
 * TextBlock, and a redraw request just invalidates the visual. Dispose removes exactly the
 * handlers the constructor added; until then the INuevo's events hold the page alive and keep
 * calling into it.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using WPFTimeline.Interfaces;

namespace WPFTimeline.ProductionWizardUI
{
	// The production wizard's Nuevo page: shows what the native editor sends through its INuevo.
	public class NuevoPage : UserControl, IDisposable
	{
		public NuevoPage(INuevo nuevo)
		{
			this._Nuevo = nuevo;
			StackPanel panel = new StackPanel();
			// The order of addition sets the top-to-bottom order on the page.
			panel.Children.Add(this._DisplayMode);
			panel.Children.Add(this._ValidDimensions);
			panel.Children.Add(this._ValidBitrate);
			panel.Children.Add(this._ValidEmbedDimensions);
			panel.Children.Add(this._CaptionBarAreaProportion);
			panel.Children.Add(this._ControllerHeight);
			this.Content = panel;
			this._Nuevo.InitNuevoUI += this.OnInitNuevoUI;
			this._Nuevo.RequestNuevoUIUpdate += this.OnRequestNuevoUIUpdate;
			this._Nuevo.UpdateValidDimensions += this.OnUpdateValidDimensions;
			this._Nuevo.UpdateValidBitrate += this.OnUpdateValidBitrate;
			this._Nuevo.UpdateValidEmbedDimensions += this.OnUpdateValidEmbedDimensions;
			this._Nuevo.UpdateCaptionBarAreaProportion += this.OnUpdateCaptionBarAreaProportion;
			this._Nuevo.UpdateControllerHeight += this.OnUpdateControllerHeight;
		}

		private void OnInitNuevoUI(object sender, InitNuevoUIEventArgs e)
		{
			// The enum as declared has no members, so ToString gives the number, e.g. "Display
			// mode: 2".
			this._DisplayMode.Text = "Display mode: " + e.DisplayMode;
		}

		private void OnRequestNuevoUIUpdate(object sender, RequestNuevoUIUpdateEventArgs e)
		{
			// A redraw only: no text changes, and the args carry no data.
			this.InvalidateVisual();
		}

		private void OnUpdateValidDimensions(object sender, UpdateValidDimensionsEventArgs e)
		{
			// Width first: 640 wide and 360 high reads "Size: 640 x 360".
			this._ValidDimensions.Text = "Size: " + e.ValidWidth + " x " + e.ValidHeight;
		}

		private void OnUpdateValidBitrate(object sender, UpdateValidBitrateEventArgs e)
		{
			this._ValidBitrate.Text = "Bitrate: " + e.ValidBitrate;
		}

		/// <summary>
		/// Same args type as the valid size, shown on its own line for the embed size.
		/// </summary>
		private void OnUpdateValidEmbedDimensions(object sender, UpdateValidDimensionsEventArgs e)
		{
			this._ValidEmbedDimensions.Text = "Embed size: " + e.ValidWidth + " x " + e.ValidHeight;
		}

		private void OnUpdateCaptionBarAreaProportion(object sender, UpdateCaptionBarAreaProportionEventArgs e)
		{
			// Formatted with the current culture, so 0.25 may read 0.25 or 0,25 depending on the
			// user's settings.
			this._CaptionBarAreaProportion.Text = "Caption area: " + e.EmbedCaptionAreaProportion.ToString(CultureInfo.CurrentCulture);
		}

		private void OnUpdateControllerHeight(object sender, UpdateControllerHeightEventArgs e)
		{
			this._ControllerHeight.Text = "Controller height: " + e.ControllerHeight;
		}

		/// <summary>
		/// Call before dropping the page; afterwards the INuevo no longer references it.
		/// </summary>
		public void Dispose()
		{
			this._Nuevo.InitNuevoUI -= this.OnInitNuevoUI;
			this._Nuevo.RequestNuevoUIUpdate -= this.OnRequestNuevoUIUpdate;
			this._Nuevo.UpdateValidDimensions -= this.OnUpdateValidDimensions;
			this._Nuevo.UpdateValidBitrate -= this.OnUpdateValidBitrate;
			this._Nuevo.UpdateValidEmbedDimensions -= this.OnUpdateValidEmbedDimensions;
			this._Nuevo.UpdateCaptionBarAreaProportion -= this.OnUpdateCaptionBarAreaProportion;
			this._Nuevo.UpdateControllerHeight -= this.OnUpdateControllerHeight;
		}

		private readonly INuevo _Nuevo;

		private readonly TextBlock _DisplayMode = new TextBlock();

		private readonly TextBlock _ValidDimensions = new TextBlock();

		private readonly TextBlock _ValidBitrate = new TextBlock();

		private readonly TextBlock _ValidEmbedDimensions = new TextBlock();

		private readonly TextBlock _CaptionBarAreaProportion = new TextBlock();

		private readonly TextBlock _ControllerHeight = new TextBlock();
	}
}
