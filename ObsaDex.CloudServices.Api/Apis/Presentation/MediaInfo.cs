/*
 * The JSON body that MediaApi posts: a title, a description and four string ids, from VideoId to
 * SpriteId.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
	public class MediaInfo
	{
		public string Title { get; set; }

		public string Description { get; set; }

		public string VideoId { get; set; }

		public string XmpId { get; set; }

		public string PosterId { get; set; }

		public string SpriteId { get; set; }
	}
}
