/*
 * Creates asset and collection API clients, either with a given OAuth2 access-token provider or,
 * through the parameterless overloads, without naming one.
 */
namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    using global::ObsaDex.CloudServices.Api.OAuth;

    public interface IAssetApiFactory
    {
        IAssetApi CreateAssetApi(IOauth2AccessTokenProvider accessTokenProvider);

        ICollectionApi CreateCollectionApi(IOauth2AccessTokenProvider accessTokenProvider);

        IAssetApi CreateAssetApi();

        ICollectionApi CreateCollectionApi();
    }
}
