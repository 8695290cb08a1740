using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
#if !__MonoCS__
    [DataContract]
#endif
    public class NewResult
    {
        /// <summary>
        /// A unique id for the new cloud file.
        /// </summary>
#if !__MonoCS__
        [DataMember(Name = "fileId")]
#endif
        public string FileId { get; set; }

        /// <summary>
        /// A URI that can be used to access the new cloud file. This is a reference to the raw file and
        /// does not contain any querystring for authentication.
        /// </summary>
#if !__MonoCS__
        [DataMember(Name = "fileUri")]
#endif
        public string FileUri { get; set; }
    }
}
