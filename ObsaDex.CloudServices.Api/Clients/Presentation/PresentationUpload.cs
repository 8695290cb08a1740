/*
 * Finishes a presentation share in three steps. The media file and any optional poster, xmp and
 * sprite files go to the storage client. The share, found by its hash, is then updated to the new
 * media file id and the current privacy. Finally the title, description and file ids are posted as
 * media info. Title, Description and Privacy can be changed before CompleteAsync runs; the id
 * properties are filled while it runs.
 */
using System;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Presentation;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.SystemWrapper;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
	public class PresentationUpload
	{
		/// <summary>
		/// Starts as the share response's file id. CompleteAsync replaces it with the id of the
		/// uploaded media file.
		/// </summary>
		public string FileId { get; private set; }

		public string PosterId { get; private set; }

		public string SpriteId { get; private set; }

		public string XmpId { get; private set; }

		public string FileUri { get; private set; }

		public string ShareHash { get; private set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public string Privacy { get; set; }

		private readonly IMediaApi _mediaApi;
		private readonly IStorageClient _storageClient;
		private readonly IShareApi _shareApi;

		/// <summary>
		/// The share must be non-null. Description and the poster, sprite and xmp ids are not set
		/// here, so they stay null until assigned or uploaded.
		/// </summary>
		public PresentationUpload(ShareResponse share,
			IMediaApi mediaApi,
			IStorageClient storageClient,
			IShareApi shareApi)
		{
			FileId = share.FileId;
			FileUri = share.Url;
			ShareHash = share.Hash;
			Title = share.Title;
			Privacy = share.Privacy;

			_mediaApi = mediaApi;
			_storageClient = storageClient;
			_shareApi = shareApi;
		}

		/// <param name="mediaPath">Path to the media file</param>
		public Task CompleteAsync(string mediaPath, IFile file)
		{
			// Passing null for all three viewer paths skips their uploads, so PosterId, XmpId and
			// SpriteId end up null.
			return CompleteAsync(mediaPath, null, null, null, file);
		}

		/// <param name="mediaPath">Path to the media file</param>
		/// <param name="posterPath">Path to the poster viewer file, or null if not uploading a new poster viewer file</param>
		/// <param name="spritePath">Path to the sprite viewer file, or null if not uploading a new sprite viewer file</param>
		/// <param name="xmpPath">Path to the xmp viewer file, or null if not uploading a new xmp viewer file</param>
		public async Task CompleteAsync(string mediaPath, string posterPath, string spritePath, string xmpPath, IFile file)
		{
			// Uploads run one after another: media, poster, xmp, sprite. An empty media path
			// throws ArgumentException before any upload starts. An upload failure is not wrapped
			// and stops the later steps, but ids already assigned are kept.
			FileId = await ValidateAndUploadRequiredFileAsync(mediaPath, file).ConfigureAwait(false);
			PosterId = await ValidateAndUploadOptionalFileAsync(posterPath, file).ConfigureAwait(false);
			XmpId = await ValidateAndUploadOptionalFileAsync(xmpPath, file).ConfigureAwait(false);
			SpriteId = await ValidateAndUploadOptionalFileAsync(spritePath, file).ConfigureAwait(false);

			try
			{
				var shareRequest = new UpdateShareRequest
				{
					FileId = FileId,
					Privacy = Privacy
				};

				// The share is updated before the media is posted. If the post then fails, the
				// share already refers to the new file.
				await _shareApi.UpdateShareAsync(ShareHash, shareRequest).ConfigureAwait(false);
			}
			catch (UpdateShareException shareException)
			{
				throw new CompletePresentationFailedException(
					$"Share API call failed. Inner Exception Message: {shareException.Message}", shareException);
			}
			catch (Exception exception)
			{
				throw new CompletePresentationFailedException(
					$"Share API call request failed with unexpected exception. Inner Exception Message: {exception.Message}", exception);
			}

			var mediaInfo = new MediaInfo
			{
				Title = Title,
				Description = Description,
				VideoId = FileId,
				XmpId = XmpId,
				PosterId = PosterId,
				SpriteId = SpriteId
			};

			try
			{
				// Only PostMediaException is wrapped here. Other exceptions from this call reach
				// the caller unchanged, unlike the share update above.
				await _mediaApi.PostMediaAsync(mediaInfo).ConfigureAwait(false);
			}
			catch (PostMediaException postMediaException)
			{
				throw new CompletePresentationFailedException(
					$"PostMedia API call failed. Inner Exception Message: {postMediaException.Message}", postMediaException);
			}
		}

		/// <summary>
		/// A null or empty path means there is nothing to upload. It returns a null id, which then
		/// goes into MediaInfo as-is.
		/// </summary>
		private async Task<string> ValidateAndUploadOptionalFileAsync(string filePath, IFile file)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return null;
			}

			ObsaDexFile obsaDexFile = await _storageClient.UploadAsync(filePath, file).ConfigureAwait(false);
			return obsaDexFile.Id;
		}

		/// <summary>
		/// Works like the optional variant but throws for a missing path instead of returning null.
		/// </summary>
		private async Task<string> ValidateAndUploadRequiredFileAsync(string filePath, IFile file)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentException("File is required", nameof(filePath));
			}

			ObsaDexFile obsaDexFile = await _storageClient.UploadAsync(filePath, file).ConfigureAwait(false);
			return obsaDexFile.Id;
		}
	}
}
