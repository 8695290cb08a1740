/*
 * Mirrors the export progress state for imports: a running flag, a nullable outcome, a message and
 * a percentage, each setter storing the value and raising OnPropertyChanged with no name argument.
 * DestinationsCount only refreshes when UpdateDestinationsCount copies Destinations.Count, so it
 * lags the list until that call.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    /// <summary>
    /// The import's progress as the import controller reports it.
    /// </summary>
    public partial class ImportWindowVm
    {
        private bool _importInProgress;
        private bool? _importSucceeded;
        private string _importProgressMessage;
        private int _importProgressPercentage;

        public bool ImportInProgress
        {
            get
            {
                return this._importInProgress;
            }

            set
            {
                this._importInProgress = value;
                this.OnPropertyChanged();
            }
        }

        public bool? ImportSucceeded
        {
            get
            {
                return this._importSucceeded;
            }

            set
            {
                this._importSucceeded = value;
                this.OnPropertyChanged();
            }
        }

        public string ImportProgressMessage
        {
            get
            {
                return this._importProgressMessage;
            }

            set
            {
                this._importProgressMessage = value;
                this.OnPropertyChanged();
            }
        }

        public int ImportProgressPercentage
        {
            get
            {
                return this._importProgressPercentage;
            }

            set
            {
                this._importProgressPercentage = value;
                this.OnPropertyChanged();
            }
        }

        public int DestinationsCount { get; private set; }

        public void UpdateDestinationsCount()
        {
            this.DestinationsCount = this.Destinations.Count;
            // The name is passed here because the count has a private auto setter with no
            // notification, so this call is its only change notice.
            this.OnPropertyChanged(nameof(this.DestinationsCount));
        }
    }
}
