/*
 * JSON body of a share update: the file id and the privacy setting.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
	public class UpdateShareRequest
	{
		public string FileId { get; set; }

		public string Privacy { get; set; }
	}
}
