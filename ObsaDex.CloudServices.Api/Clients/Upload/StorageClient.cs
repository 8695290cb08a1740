/*
 * Creates cloud file records through a storage API object and uploads stream contents to them in
 * fixed-size chunks, raising progress and completion events, retrying missing chunks and deleting
 * the file on cancellation. Path and stream overloads funnel into one private UploadAsync. It asks
 * the API for a new file id and splits the stream length into chunk descriptors. It then sends
 * those chunks in batches on worker tasks, completes the file and resolves its content URI.
 * Settings such as ChunkSize, ChunksPerRequest and the concurrency limit are read from the
 * instance during the upload, so set them before starting one. The other methods check their
 * arguments and forward one call each to the same API object, mapping results to ObsaDexFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.SystemWrapper;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    public class StorageClient : IStorageClient
    {
        /// <summary>
        /// Upper bound enforced by the ChunkSize setter; ReadChunkFromStream also uses ChunkSize as
        /// the byte stride when seeking to a chunk.
        /// </summary>
        public static readonly int MaxChunkSize = 4194304;
        public static readonly int DefaultNumUploadThreads = 4;
        public static readonly int DefaultMaxUploadRetries = 3;

        /// <summary>
        /// Upper bound for ChunksPerRequest; DefaultMaxQueuedChunks derives from it as 4 * 16 = 64.
        /// </summary>
        public static readonly int MaxNumChunksPerRequest = 16;
        public static readonly int DefaultMaxQueuedChunks = 4 * MaxNumChunksPerRequest;

        private int _chunkSize;
        private readonly string _storageApiBaseUrl;
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;
        /// <summary>
        /// Starts at 1, so each batch carries a single chunk unless ChunksPerRequest is raised.
        /// </summary>
        private uint _chunksPerRequest = 1;

        public int ChunkSize
        {
            get { return _chunkSize; }
            set
            {
                // Only the upper bound is checked here; the constructor assigns MaxChunkSize
                // through this setter, which the check accepts.
                if (value > MaxChunkSize)
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("The max chunk size allowed is {0}", MaxChunkSize));
                }

                _chunkSize = value;
            }
        }

        public int MaxQueuedChunks { get; set; }
        public int MaxConcurrentRequestsPerUpload { get; set; }

        public int MaxUploadRetries { get; set; }

        public IMultiplexingHint MultiplexingHint { get; set; }

        public bool ShouldGenerateAssessment { get; set; }

        /// <summary>
        /// Copied into the stream upload requests only; the URL, destination-and-publish and copy
        /// requests don't carry it.
        /// </summary>
        public string SharedStorageId { get; set; }

        internal IObsaDexStorageApi StorageApi { get; set; }

        /// <summary>
        /// Raised once with zero bytes when an upload starts, then again each time a batch is
        /// handed to a worker task.
        /// </summary>
        public event EventHandler<UploadProgressEventArgs> UploadProgressChanged;

        protected virtual void OnUploadProgressChanged(UploadProgressEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            var uploadProgressChanged = UploadProgressChanged;
            if (uploadProgressChanged != null)
            {
                uploadProgressChanged(this, e);
            }
        }

        public event EventHandler<UploadCompletedEventArgs> UploadCompleted;

        public uint ChunksPerRequest
        {
            get
            {
                return _chunksPerRequest;
            }
            set
            {
                // The valid range is 1 through MaxNumChunksPerRequest inclusive; e.g. 16 is
                // accepted and 17 throws.
                if (value == 0)
                {
                    throw new ArgumentException("Chunks per request cannot be 0.", "value");
                }

                if (value > MaxNumChunksPerRequest)
                {
                    throw new ArgumentException(String.Format("Chunks per request cannot exceed {0}", MaxNumChunksPerRequest), "value");
                }

                _chunksPerRequest = value;
            }
        }


        public StorageClient(IOauth2AccessTokenProvider accessTokenProvider, string storageApiBaseUrl = null)
        {
            ChunkSize = MaxChunkSize;
            MaxQueuedChunks = DefaultMaxQueuedChunks;
            MaxConcurrentRequestsPerUpload = DefaultNumUploadThreads;
            MaxUploadRetries = DefaultMaxUploadRetries;

            // A null provider fails with InvalidOperationException rather than
            // ArgumentNullException, which matters to callers catching by exception type.
            if (accessTokenProvider == null)
            {
                throw new InvalidOperationException("AccessTokenProvider cannot be null");
            }

            // Only a null base URL falls back to ApiUrls.StorageBaseUrl; any other string is kept
            // as given.
            _storageApiBaseUrl = storageApiBaseUrl ?? ApiUrls.StorageBaseUrl;
            _accessTokenProvider = accessTokenProvider;
            // Every API call in this class goes through this object; StorageApi is internal and
            // settable, so it can be replaced after construction.
            StorageApi = new ObsaDexStorageApi(_accessTokenProvider, _storageApiBaseUrl);
        }

        /// <summary>
        /// Both ids must contain non-whitespace text; the checks throw synchronously, before any
        /// task is returned.
        /// </summary>
        public Task<FileMetadata> ChangeFileOwnerAsync(string fileId, string newObsaDexId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            }
            if (string.IsNullOrWhiteSpace(newObsaDexId))
            {
                throw new ArgumentException("NewObsaDexId cannot be null or whitespace.", "newObsaDexId");
            }
            return StorageApi.ChangeFileOwnerAsync(fileId, newObsaDexId);
        }

        protected virtual void OnUploadComplete(UploadCompletedEventArgs e)
        {
            var uploadComplete = UploadCompleted;
            if (uploadComplete != null)
            {
                uploadComplete(this, e);
            }
        }

        public Task<ObsaDexFile> UploadAsync(string filePath, IFile file)
        {
            return UploadAsync(filePath, CancellationToken.None, file);
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(string filePath, string parentFileId, string supportingFileType, IFile file)
        {
            return UploadSupportingFileAsync(filePath, parentFileId, supportingFileType, CancellationToken.None, file);
        }

        /// <summary>
        /// Awaiting the inner upload inside the using block keeps the file stream open until every
        /// chunk has been read; returning the inner task directly would dispose the stream too
        /// early.
        /// </summary>
        public async Task<ObsaDexFile> UploadAsync(string filePath, CancellationToken token, IFile file)
        {
            if (!await file.ExistsAsync(filePath).ConfigureAwait(false))
            {
                throw new FileNotFoundException(String.Format("Could not find file {0} to upload", filePath));
            }

            using (var stream = await file.OpenReadAsync(filePath).ConfigureAwait(false))
            {
                // Only the file name part of the path is sent as the upload's name, e.g.
                // "/data/scan.bin" becomes "scan.bin".
                return await UploadAsync(stream, System.IO.Path.GetFileName(filePath), token).ConfigureAwait(false);
            }
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(string filePath, string parentFileId, string supportingFileType, CancellationToken token, IFile file)
        {
            return UploadSupportingFilePrivateAsync(filePath, parentFileId, supportingFileType, token, file);
        }

        public Task<ObsaDexFile> UploadAsync(System.IO.Stream stream, string fileName)
        {
            return UploadAsync(stream, fileName, CancellationToken.None);
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(System.IO.Stream stream, string fileName, string parentFileId, string supportingFileType)
        {
            return UploadSupportingFileAsync(stream, fileName, parentFileId, supportingFileType, CancellationToken.None);
        }

        public Task<ObsaDexFile> UploadAsync(System.IO.Stream stream, string fileName, CancellationToken token)
        {
            return UploadPrivateAsync(stream, fileName, token);
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(System.IO.Stream stream, string fileName, string parentFileId, string supportingFileType, CancellationToken token)
        {
            return UploadSupportingFilePrivateAsync(stream, fileName, parentFileId, supportingFileType, token);
        }

        /// <summary>
        /// Same check, open and awaited-using pattern as the path UploadAsync, but the details
        /// carry the parent file id and supporting file type.
        /// </summary>
        private async Task<ObsaDexFile> UploadSupportingFilePrivateAsync(string filePath, string parentFileId, string supportingFileType, CancellationToken token, IFile file)
        {
            if (!await file.ExistsAsync(filePath).ConfigureAwait(false))
            {
                throw new FileNotFoundException(String.Format("Could not find file {0} to upload", filePath));
            }

            using (var stream = await file.OpenReadAsync(filePath).ConfigureAwait(false))
            {
                return await UploadSupportingFilePrivateAsync(stream, System.IO.Path.GetFileName(filePath), parentFileId, supportingFileType, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Captures the current MultiplexingHint, SharedStorageId and ShouldGenerateAssessment
        /// values into the request, so later changes to those properties don't affect this upload.
        /// </summary>
        private Task<ObsaDexFile> UploadPrivateAsync(System.IO.Stream stream, string fileName, CancellationToken token)
        {
            var uploadDetails = new NewUploadDetails(fileName)
            {
                MultiplexingHint = MultiplexingHint,
                SharedStorageId = SharedStorageId,
                ShouldGenerateAssessment = ShouldGenerateAssessment
            };
            return UploadAsync(stream, fileName, token, uploadDetails);
        }

        private Task<ObsaDexFile> UploadSupportingFilePrivateAsync(System.IO.Stream stream, string fileName, string parentFileId, string supportingFileType, CancellationToken token)
        {
            var uploadDetails = new NewUploadDetails(fileName, parentFileId, supportingFileType)
            {
                MultiplexingHint = MultiplexingHint,
                SharedStorageId = SharedStorageId,
                ShouldGenerateAssessment = ShouldGenerateAssessment
            };
            return UploadAsync(stream, fileName, token, uploadDetails);
        }

        private async Task<ObsaDexFile> UploadAsync(System.IO.Stream stream, string fileName, CancellationToken token, NewUploadDetails uploadDetails)
        {
            // Seeking is required because each chunk is read by absolute position and Length sizes
            // the chunk list; a forward-only stream is rejected before any server call.
            if (!stream.CanRead || !stream.CanSeek)
            {
                throw new ArgumentException("Unsupported stream type given.");
            }

            // The server-side file is created before any data is sent, so its id exists even if
            // later steps fail; only the cancellation path below deletes it.
            NewResult newResult = await StorageApi.NewUploadAsync(uploadDetails).ConfigureAwait(false);
            var fileId = newResult.FileId;

            var totalBytes = stream.Length;
            // The zero-progress event comes before any chunk is read, so listeners learn the total
            // size first.
            OnUploadProgressChanged(new UploadProgressEventArgs(fileName, totalBytes, 0));

            var chunkCalculator = new ExpectedChunkCalculator(ChunkSize);
            var chunks = chunkCalculator.Calculate(totalBytes);
            // The first pass sends every chunk; after a MissingChunksException only the chunks it
            // reports are resent.
            var missingChunks = chunks;

            OperationCanceledException cancelException = null;

            try
            {
                // Each pass is one attempt; with MaxUploadRetries = 3 at most three passes run,
                // and a value of 0 or less skips the loop and goes straight to
                // UploadFailedException.
                for (var i = 0; i < MaxUploadRetries; ++i)
                {
                    try
                    {
                        await UploadChunksAsync(fileId, stream, missingChunks, fileName, totalBytes, token).ConfigureAwait(false);
                        // Completion is given the full chunk set, not just the chunks resent in
                        // this pass.
                        await StorageApi.CompleteAsync(fileId, chunks, ConflictHandlingMode.ForceReUpload).ConfigureAwait(false);
                        // The completed event fires before the content URI is fetched, so it is
                        // raised even if that lookup then fails.
                        OnUploadComplete(new UploadCompletedEventArgs(fileName));
                        var contentUrl = await GetContentUriAsync(fileId).ConfigureAwait(false);
                        return new ObsaDexFile
                        {
                            Id = fileId,
                            ContentUrl = contentUrl.AbsoluteUri
                        };
                    }
                    catch (MissingChunksException e)
                    {
                        // Any other exception from a pass leaves the loop and the method with no
                        // retry and no delete.
                        missingChunks = e.MissingChunks;
                    }
                }
            }
            catch (OperationCanceledException oce)
            {
                // This catch wraps the whole retry loop, so a cancellation during any pass ends
                // all remaining passes.
                cancelException = oce;
            }
            //observed cancel exception moved out of alternate flow because you cannot await
            //in async catch blocks in C#4.
            if (cancelException != null)
            {
                // Removes the partly uploaded file before the cancellation is rethrown; if the
                // delete itself fails, its error replaces the cancellation.
                await StorageApi.DeleteFileAsync(fileId).ConfigureAwait(false);

                throw cancelException;
            }

            // Reached only when every pass ended in MissingChunksException.
            throw new UploadFailedException(String.Format("Upload failed exceeded max retry count: {0}", MaxUploadRetries));
        }

        /// <summary>
        /// Provides a Uri for the content of the provided fileId.
        /// </summary> 
        /// <param name="fileId">The fileId to retrieve a library content Uri for.</param>
        /// <returns>Returns a Task that can be used to monitor and provide the result of the operation.</returns>
        public Task<Uri> GetContentUriAsync(string fileId)
        {
            // Only null is rejected here; an empty or whitespace id is passed on to the API,
            // unlike in IsFileCompleteAsync and DeleteFileAsync.
            if (fileId == null)
                throw new ArgumentNullException("fileId", "FileId cannot be null.");

            // Fetches the file's metadata and projects it to its ContentUri.
            return StorageApi.GetFileMetadataAsync(fileId).ContinueAndPropagateExceptions(result => result.ContentUri);
        }


        /// <summary>
        /// Creates a file in the cloud based on a provided url
        /// </summary>
        /// <param name="fileUrl">The Url to use as a source for the file.</param>
        /// <returns>Returns a Task that can be used to monitor and provide the result of the operation.</returns>
        public Task<ObsaDexFile> CreateFileFromUrlAsync(string fileUrl)
        {
            return CreateFileFromUrlAsync(fileUrl, string.Empty, string.Empty);
        }

        public Task<ObsaDexFile> CreateFileFromUrlAysnc(string fileUrl, string contentType)
        {
            return CreateFileFromUrlAsync(fileUrl, string.Empty, contentType);
        }

        public Task<ObsaDexFile> CreateFileFromUrlAsync(string fileUrl, string fileName, string contentType)
        {
            Uri uri;
            // Only absolute URIs pass, so a relative one such as "files/a.png" throws
            // synchronously; the original string, not the parsed Uri, is what gets sent.
            if (!Uri.TryCreate(fileUrl, UriKind.Absolute, out uri))
            {
                throw new ArgumentException("fileUrl must be a valid URI.", "fileUrl");
            }

            // The request object is built from the instance's current MultiplexingHint and
            // ShouldGenerateAssessment values at call time.
            var result = StorageApi.NewUploadFromUrlAsync(
                new NewUploadFromUrlDetails
                {
                    FileUrl = fileUrl,
                    MultiplexingHint = MultiplexingHint,
                    ShouldGenerateAssessment = ShouldGenerateAssessment,
                    ContentType = contentType,
                    FileName = fileName
                });

            return result.ContinueAndPropagateExceptions(file => new ObsaDexFile {Id = file.FileId, ContentUrl = file.FileUri});
        }

        public Task<ObsaDexFile> CreateFileFromDestinationAndPublishIdAsync(string destinationId, string publishId)
        {
            // Both ids must contain non-whitespace text; these checks throw before any request is
            // made.
            if (String.IsNullOrWhiteSpace(destinationId))
            {
                throw new ArgumentException("DestinationId cannot be null or empty.", "destinationId");
            }
            if (String.IsNullOrWhiteSpace(publishId))
            {
                throw new ArgumentException("PublishId cannot be null or empty.", "publishId");
            }

            var result = StorageApi.NewUploadFromDestinationAndPublishIdAsync(
                new NewUploadFromDestinationAndPublishDetails
                {
                    DestinationId = destinationId,
                    PublishId = publishId,
                    MultiplexingHint = MultiplexingHint,
                    ShouldGenerateAssessment = ShouldGenerateAssessment
                });

            return result.ContinueAndPropagateExceptions(file => new ObsaDexFile {Id = file.FileId, ContentUrl = file.FileUri});
        }

        public Task<bool> IsFileCompleteAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            }
            // Reads the file's metadata and returns only its IsComplete flag.
            return StorageApi.GetFileMetadataAsync(fileId).ContinueAndPropagateExceptions(result => result.IsComplete);
        }

        public Task<ObsaDexFile> CopyFileAsync(string existingFileId)
        {
            var result = StorageApi.CopyFileAsync(new CopyFileDetails{ExistingFileId = existingFileId, ShouldGenerateAssessment = ShouldGenerateAssessment});

            // The copy result's id and URI become the new ObsaDexFile, so the returned Id is the
            // copy's id, not existingFileId.
            return result.ContinueAndPropagateExceptions(copyResult => new ObsaDexFile {ContentUrl = copyResult.FileUri, Id = copyResult.FileId});
        }

        public Task DeleteFileAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            return StorageApi.DeleteFileAsync(fileId);
        }

        /// <summary>
        /// Sends the given chunks in batches on worker tasks with at most
        /// MaxConcurrentRequestsPerUpload uploads in flight, and returns once all have finished.
        /// </summary>
        private async Task UploadChunksAsync(string fileId, Stream stream, IEnumerable<ChunkMetadata> chunks, string filename, long totalBytes, CancellationToken token)
        {
            // The query is deferred, so each chunk is seeked and read from the shared stream only
            // when the batcher enumerates it, not when this line runs.
            var chunkData = from chunkMetaData in chunks
                select ReadChunkFromStream(fileId, stream, chunkMetaData);

            var batcher = new ChunkBatcher(ChunksPerRequest);
            var batches = batcher.PartitionChunksIntoBatches(chunkData);

            // With MaxConcurrentRequestsPerUpload = 4, the fifth batch waits until one of the
            // first four releases its slot; a limit of 0 blocks the first wait until the token is
            // canceled, and a negative one makes SemaphoreSlim throw.
            using (var semaphore = new SemaphoreSlim(MaxConcurrentRequestsPerUpload))
            {
                var tasks = new List<Task>();

                long bytesSentSoFar = 0;
                foreach (var localBatch in batches)
                {
                    // Checking between batches stops new work from being queued once cancellation
                    // is requested; the OperationCanceledException reaches the cleanup in
                    // UploadAsync.
                    token.ThrowIfCancellationRequested();
                    await semaphore.WaitAsync(token).ConfigureAwait(false);

                    var task = Task.Run(async () =>
                    {
                        try
                        {
                            await localBatch.UploadToAsync(StorageApi).ConfigureAwait(false);
                        }
                        finally
                        {
                            // Released in finally so a failed batch still frees its slot and
                            // doesn't stall the batches still waiting.
                            semaphore.Release();
                        }
                    }, token);
                    tasks.Add(task);

                    // Progress counts the bytes of batches handed to worker tasks, not bytes
                    // confirmed as sent, and on a retry pass it restarts from zero and covers only
                    // the missing chunks.
                    bytesSentSoFar += localBatch.Size;
                    OnUploadProgressChanged(new UploadProgressEventArgs(filename, totalBytes, bytesSentSoFar));
                }

                // A failure in any batch surfaces here once all tasks have ended, which is how an
                // exception thrown by a batch upload reaches the retry loop.
                await Task.WhenAll(tasks.ToArray()).ConfigureAwait(false);
            }
        }

        private ChunkData ReadChunkFromStream(string fileId, Stream stream, ChunkMetadata chunkMetadata)
        {
            // The offset is Index * ChunkSize; e.g. index 2 with ChunkSize 4194304 starts at byte
            // 8388608, so ChunkSize must stay equal to the size the chunk list was calculated
            // with.
            stream.Seek(chunkMetadata.Index * ChunkSize, System.IO.SeekOrigin.Begin);
            var chunkBytes = ReadBytes(stream, chunkMetadata.SizeInBytes);
            return new ChunkData(fileId, chunkMetadata.Index, chunkBytes);
        }

        /// <summary>
        /// Fills a buffer of exactly the requested length, starting at the stream's current
        /// position.
        /// </summary>
        private static byte[] ReadBytes(Stream stream, int bytes)
        {
            var buffer = new byte[bytes];
            var offset = 0;
            while (offset < bytes)
            {
                // Stream.Read may return fewer bytes than asked for, so reading repeats until the
                // buffer is full.
                var numBytesRead = stream.Read(buffer, offset, bytes - offset);
                // A zero return means end of stream; e.g. asking for 100 bytes when only 60 remain
                // reads 60, then throws reporting 100 expected and 60 read.
                if (numBytesRead == 0)
                {
                    throw new ArgumentException(string.Format("Expected stream to contain {0} more bytes, but hit end of stream after {1} bytes", bytes, offset));
                }
                offset += numBytesRead;
            }
            return buffer;
        }
    }
}
