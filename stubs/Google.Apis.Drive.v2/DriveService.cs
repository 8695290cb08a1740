// Stand-in for Google.Apis.Drive.v2 (DriveService, DriveBaseServiceRequest): the Drive v2 client that is not
// served by any registry here, built on the served Google.Apis with only what part 004 (DrariZo) uses.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Drive.v2
{
    public class DriveService : BaseClientService
    {
        public DriveService(Initializer initializer) : base(initializer)
        {
            About = new AboutResource(this);
            Files = new FilesResource(this);
            Permissions = new PermissionsResource(this);
            BaseUri = GetEffectiveUri(BaseUriOverride, "https://www.googleapis.com/drive/v2/");
            BatchUri = GetEffectiveUri(null, "https://www.googleapis.com/batch/drive/v2");
        }

        public override IList<string> Features => new string[0];
        public override string Name => "drive";
        public override string BaseUri { get; }
        public override string BasePath => "drive/v2/";
        public override string BatchUri { get; }
        public override string BatchPath => "batch/drive/v2";

        /// <summary>
        /// Only the full Drive scope is here, where the real Scope class also lists narrower ones
        /// such as drive.file and drive.readonly.
        /// </summary>
        public class Scope
        {
            public static string Drive = "https://www.googleapis.com/auth/drive";
        }

        /// <summary>
        /// Only three resources, where the real DriveService also has Changes, Children, Comments,
        /// Parents, Revisions and more.
        /// </summary>
        public virtual AboutResource About { get; }
        public virtual FilesResource Files { get; }
        public virtual PermissionsResource Permissions { get; }
    }

    public abstract class DriveBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected DriveBaseServiceRequest(IClientService service) : base(service)
        {
        }

        [RequestParameter("fields", RequestParameterType.Query)]
        public virtual string Fields { get; set; }

        protected override void InitParameters()
        {
            base.InitParameters();
            AddParameter("fields", "query");
        }

        protected void AddParameter(string name, string type)
        {
            RequestParameters.Add(name, new Parameter { Name = name, IsRequired = type == "path", ParameterType = type });
        }
    }
}
