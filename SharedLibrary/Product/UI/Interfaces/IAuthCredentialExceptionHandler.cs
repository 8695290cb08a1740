/*
 * Declares one method that takes an UpdateAuthCredentialsException and returns a bool.
 */
using ObsaDex.CloudServices.Api.Apis.Errors;

namespace SharedLibrary.Product.UI.Interfaces
{
    public interface IAuthCredentialExceptionHandler
    {
        bool HandleAuthCredentialException(UpdateAuthCredentialsException ex);
    }
}
