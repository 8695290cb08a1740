/*
 * Wraps one remote file summary as a tree item and exposes the name used for export.
 */
using SharedLibrary.Product.Services.Clients;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels {
    public class FilePublishVm : PublishTreeItemVm {
        public FilePublishVm(ILibraryClient servicesProvider, PublishSummary publishSummary)
            : base(servicesProvider, publishSummary) {
            this._servicesProvider = servicesProvider;
            this._publishSummary = publishSummary;
        }

        public PublishSummary PublishSummary {
            get {
                return this._publishSummary;
            }
        }

        /// <summary>
        /// Drops at most one leading space from OriginalTitle, so " clip.mp4" gives "clip.mp4" and
        /// "  a" gives " a".
        /// </summary>
        public string FileName {
            get {
                if(base.OriginalTitle.StartsWith(" "))
                    return base.OriginalTitle.Substring(1);
                else
                    return base.OriginalTitle;
            }
        }
        private readonly ILibraryClient _servicesProvider;
        readonly PublishSummary _publishSummary;
    }
}
