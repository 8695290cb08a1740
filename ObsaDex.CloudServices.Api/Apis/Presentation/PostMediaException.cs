/*
 * Thrown by MediaApi.PostMediaAsync when the service answers anything but 201 Created.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
	public class PostMediaException : Exception
	{
		public PostMediaException()
		{}

		public PostMediaException(string message)
			: base(message)
		{}

		public PostMediaException(string message, Exception inner)
			: base(message, inner)
		{}
	}
}
