/*
 * Exception types for presentation and upload failures. The create, complete and upload failures
 * derive straight from Exception. PresentationClientException is a common base for the credential,
 * authorization and availability errors, so one catch handles all three. Every type has the same
 * three constructors: none, a message, or a message with an inner exception.
 */
using System;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
	public class CreatePresentationFailedException : Exception
	{
		public CreatePresentationFailedException()
		{}

		public CreatePresentationFailedException(string message)
			: base(message)
		{}

		public CreatePresentationFailedException(string message, Exception inner)
			: base(message, inner)
		{}
	}

	/// <summary>
	/// PresentationUpload.CompleteAsync throws this, wrapping a failed share update or media post,
	/// with the original error kept as the inner exception.
	/// </summary>
	public class CompletePresentationFailedException : Exception
	{
		public CompletePresentationFailedException()
		{}

		public CompletePresentationFailedException(string message)
			: base(message)
		{}

		public CompletePresentationFailedException(string message, Exception inner)
			: base(message, inner)
		{}
	}

	/// <summary>
	/// Catching this type also catches PresentationUserInvalidCredentials,
	/// PresentationUserUnauthorizedException and PresentationServiceUnavailableException, which all
	/// derive from it.
	/// </summary>
	public class PresentationClientException : Exception
	{
		public PresentationClientException()
		{}

		public PresentationClientException(string message)
			: base(message)
		{}

		public PresentationClientException(string message, Exception inner)
			: base(message, inner)
		{}
	}

	public class PresentationUserInvalidCredentials : PresentationClientException
	{
		public PresentationUserInvalidCredentials()
		{}

		public PresentationUserInvalidCredentials(string message)
			: base(message)
		{}

		public PresentationUserInvalidCredentials(string message, Exception inner)
			: base(message, inner)
		{}
	}

	public class PresentationUserUnauthorizedException : PresentationClientException
	{
		public PresentationUserUnauthorizedException()
		{}

		public PresentationUserUnauthorizedException(string message)
			: base(message)
		{ }

		public PresentationUserUnauthorizedException(string message, Exception inner)
			: base(message, inner)
		{}
	}

	public class PresentationServiceUnavailableException : PresentationClientException
	{
		public PresentationServiceUnavailableException()
		{}

		public PresentationServiceUnavailableException(string message)
			: base(message)
		{}

		public PresentationServiceUnavailableException(string message, Exception inner)
			: base(message, inner)
		{}
	}
}

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
	/// <summary>
	/// This type sits in the Upload namespace and derives from Exception, so a catch for
	/// PresentationClientException does not catch it.
	/// </summary>
	public class UploadFailedException : Exception
	{
		public UploadFailedException()
		{}

		public UploadFailedException(string message)
			: base(message)
		{}

		public UploadFailedException(string message, Exception inner)
			: base(message, inner)
		{}
	}
}
