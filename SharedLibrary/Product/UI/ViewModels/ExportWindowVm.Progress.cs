/*
 * Holds the export window's progress state as bindable properties: whether an export runs, its
 * outcome, a message, a percentage and the resulting address. Each setter stores the value and
 * raises a change notification by name, even when the value is unchanged. DestinationsCount is a
 * snapshot of the destination list size that changes only when UpdateDestinationsCount is called,
 * so callers must call it after the list changes for bound views to update.
 */
using System;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// The export's progress as the export controller reports it.
    /// </summary>
    public partial class ExportWindowVm {
        bool _exportInProgress;
        public bool ExportInProgress {
            get {
                return this._exportInProgress;
            }
            set {
                this._exportInProgress = value;
                NotifyPropertyChanged("ExportInProgress");
            }
        }

        /// <summary>
        /// Nullable so a view can tell an unknown outcome apart from success or failure.
        /// </summary>
        bool? _exportSucceeded;
        public bool? ExportSucceeded {
            get {
                return this._exportSucceeded;
            }
            set {
                this._exportSucceeded = value;
                NotifyPropertyChanged("ExportSucceeded");
            }
        }

        String _exportProgressMessage;
        public String ExportProgressMessage {
            get {
                return this._exportProgressMessage;
            }
            set {
                this._exportProgressMessage = value;
                NotifyPropertyChanged("ExportProgressMessage");
            }
        }

        int _exportProgressPercentage;
        public int ExportProgressPercentage {
            get {
                return this._exportProgressPercentage;
            }
            set {
                this._exportProgressPercentage = value;
                NotifyPropertyChanged("ExportProgressPercentage");
            }
        }

        String _exportDestinationUrl;
        public String ExportDestinationUrl {
            get {
                return this._exportDestinationUrl;
            }
            set {
                this._exportDestinationUrl = value;
                NotifyPropertyChanged("ExportDestinationUrl");
            }
        }

        /// <summary>
        /// The private setter raises no notification of its own; UpdateDestinationsCount raises it
        /// after copying the count.
        /// </summary>
        public int DestinationsCount { get; private set; }

        public void UpdateDestinationsCount() {
            this.DestinationsCount = this.Destinations.Count;
            NotifyPropertyChanged("DestinationsCount");
        }
    }
}
