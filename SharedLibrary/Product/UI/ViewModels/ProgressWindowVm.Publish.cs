/*
 * Adds a parameterless constructor and three Publish-named properties to the progress window view
 * model. None of the three stores anything itself: each reads and writes an existing property, so
 * setting PublishProgressPercentage is the same as setting CurrentValue.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using SharedLibrary.Product.UI.Resources;

    /// <summary>
    /// The names the upload and download controllers give the progress window's own properties.
    /// </summary>
    public partial class ProgressWindowVm
    {
        /// <summary>
        /// Chains to the product-name constructor, then sets a maximum of 100 and allows
        /// cancelling, so a percentage can go straight into CurrentValue.
        /// </summary>
        public ProgressWindowVm()
            : this(Program.ProductNameWithTrademark)
        {
            this.MaximumValue = 100;
            this.CanCancel = true;
        }

        public bool PublishInProgress
        {
            get
            {
                return this.IsIndeterminate;
            }

            set
            {
                this.IsIndeterminate = value;
            }
        }

        public string PublishProgressMessage
        {
            get
            {
                return this.Description;
            }

            set
            {
                this.Description = value;
            }
        }

        public int PublishProgressPercentage
        {
            get
            {
                return this.CurrentValue;
            }

            set
            {
                this.CurrentValue = value;
            }
        }
    }
}
