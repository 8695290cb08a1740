/*
 * Builds asset and collection API clients that all share the ApiConfig given at construction. The
 * overloads that take an IOauth2AccessTokenProvider pass it through, while the parameterless ones
 * use the client constructors that supply no token provider. Each call returns a new instance.
 */
namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    using global::ObsaDex.CloudServices.Api.OAuth;

    public class AssetApiFactory : IAssetApiFactory
    {
        private readonly ApiConfig _config;

        public AssetApiFactory(ApiConfig config)
        {
            _config = config;
        }

        public IAssetApi CreateAssetApi(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new AssetApi(accessTokenProvider, _config);
        }

        public ICollectionApi CreateCollectionApi(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new CollectionApi(accessTokenProvider, _config);
        }

        public IAssetApi CreateAssetApi()
        {
            return new AssetApi(_config);
        }

        public ICollectionApi CreateCollectionApi()
        {
            return new CollectionApi(_config);
        }
    }
}
