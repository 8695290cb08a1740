// Stand-in for Google.Apis.Drive.v2's AboutResource, FilesResource and PermissionsResource (not served by any
// registry here): only the requests part 004 (DrariZo) sends, on the served Google.Apis request and upload classes.
using System.IO;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util;

namespace Google.Apis.Drive.v2
{
    // A request on one file: its id goes into the path.
    public abstract class DriveFileRequest<TResponse> : DriveBaseServiceRequest<TResponse>
    {
        protected DriveFileRequest(IClientService service, string fileId) : base(service) { FileId = fileId; }

        [RequestParameter("fileId", RequestParameterType.Path)]
        public virtual string FileId { get; private set; }

        protected override void InitParameters() { base.InitParameters(); AddParameter("fileId", "path"); }
    }

    public class AboutResource
    {
        private readonly IClientService service;

        public AboutResource(IClientService service) { this.service = service; }

        public virtual GetRequest Get() => new GetRequest(service);

        public class GetRequest : DriveBaseServiceRequest<Data.About>
        {
            public GetRequest(IClientService service) : base(service) { InitParameters(); }
            public override string MethodName => "get";
            public override string HttpMethod => "GET";
            public override string RestPath => "about";
        }
    }

    /// <summary>
    /// Only get, list and insert, where the real FilesResource also has copy, delete, update,
    /// export, trash and more.
    /// </summary>
    public class FilesResource
    {
        private readonly IClientService service;

        public FilesResource(IClientService service) { this.service = service; }

        public virtual GetRequest Get(string fileId) => new GetRequest(service, fileId);

        public virtual ListRequest List() => new ListRequest(service);

        public virtual InsertRequest Insert(Data.File body) => new InsertRequest(service, body);

        public virtual InsertMediaUpload Insert(Data.File body, Stream stream, string contentType) => new InsertMediaUpload(service, body, stream, contentType);

        /// <summary>
        /// There is no media download here, unlike the real GetRequest, which has Download methods
        /// and parameters such as revisionId.
        /// </summary>
        public class GetRequest : DriveFileRequest<Data.File>
        {
            public GetRequest(IClientService service, string fileId) : base(service, fileId) { InitParameters(); }

            public override string MethodName => "get";
            public override string HttpMethod => "GET";
            public override string RestPath => "files/{fileId}";
        }

        public class ListRequest : DriveBaseServiceRequest<Data.FileList>
        {
            public ListRequest(IClientService service) : base(service) { InitParameters(); }

            /// <summary>
            /// Only q and pageToken are declared, where the real ListRequest also takes maxResults,
            /// orderBy, corpora and spaces.
            /// </summary>
            [RequestParameter("q", RequestParameterType.Query)]
            public virtual string Q { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            public override string MethodName => "list";
            public override string HttpMethod => "GET";
            public override string RestPath => "files";

            protected override void InitParameters() { base.InitParameters(); AddParameter("q", "query"); AddParameter("pageToken", "query"); }
        }

        public class InsertRequest : DriveBaseServiceRequest<Data.File>
        {
            public InsertRequest(IClientService service, Data.File body) : base(service) { Body = body; InitParameters(); }

            private Data.File Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "insert";
            public override string HttpMethod => "POST";
            public override string RestPath => "files";
        }

        /// <summary>
        /// Declares no query parameters of its own, where the real upload also has convert, ocr,
        /// pinned and visibility.
        /// </summary>
        public class InsertMediaUpload : ResumableUpload<Data.File, Data.File>
        {
            public InsertMediaUpload(IClientService service, Data.File body, Stream stream, string contentType)
                : base(service, string.Format("/{0}/{1}{2}", "upload", service.BasePath, "files"), "POST", stream, contentType)
            {
                Body = body;
            }
        }
    }

    public class PermissionsResource
    {
        private readonly IClientService service;

        public PermissionsResource(IClientService service) { this.service = service; }

        public virtual ListRequest List(string fileId) => new ListRequest(service, fileId);

        public virtual InsertRequest Insert(Data.Permission body, string fileId) => new InsertRequest(service, body, fileId);

        public class ListRequest : DriveFileRequest<Data.PermissionList>
        {
            public ListRequest(IClientService service, string fileId) : base(service, fileId) { InitParameters(); }

            public override string MethodName => "list";
            public override string HttpMethod => "GET";
            public override string RestPath => "files/{fileId}/permissions";
        }

        /// <summary>
        /// emailMessage and sendNotificationEmails are not declared here, unlike the real
        /// permission insert.
        /// </summary>
        public class InsertRequest : DriveFileRequest<Data.Permission>
        {
            public InsertRequest(IClientService service, Data.Permission body, string fileId) : base(service, fileId) { Body = body; InitParameters(); }

            private Data.Permission Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "insert";
            public override string HttpMethod => "POST";
            public override string RestPath => "files/{fileId}/permissions";
        }
    }
}
