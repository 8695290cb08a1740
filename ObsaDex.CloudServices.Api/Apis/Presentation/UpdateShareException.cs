/*
 * Thrown by ShareApi.UpdateShareAsync whenever the service answers with a status other than 200
 * OK.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
	public class UpdateShareException : Exception
	{
		public UpdateShareException()
		{}

		public UpdateShareException(string message)
			: base(message)
		{}

		public UpdateShareException(string message, Exception inner)
			: base(message, inner)
		{}
	}
}
