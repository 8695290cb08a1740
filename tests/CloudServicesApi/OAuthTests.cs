/*
 * Tests the OAuth token providers and the sign-in token API against a CloudServer that counts
 * token requests and records the sign-in tokens it issues. SimpleAccessTokenProvider exchanges the
 * one-time code from Cloud.SignIn. SignInTokenApi, authenticated by such a provider, hands out
 * sign-in tokens that SignInTokenCredentialTokenProvider exchanges for a session of the same user.
 * The tests check that refusals surface as UnauthorizedException or
 * UnexpectedServerResponseException, and that Authenticate adds a bearer header only when the
 * request has none.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.Stubs;
using RestSharp.Portable;
using Xunit;

namespace ObsaDex.Tests.CloudServicesApi
{
    public sealed class OAuthTests : IDisposable
    {
        private readonly CloudServer _cloud = new CloudServer();

        public void Dispose() => _cloud.Dispose();

        /// <summary>
        /// Each call builds a new SignInTokenApi over the given provider, with the server's base
        /// URL minus its trailing slash.
        /// </summary>
        private SignInTokenApi SignInTokenApi(IOauth2AccessTokenProvider provider) => new SignInTokenApi(provider, _cloud.BaseUrl.TrimEnd('/'));

        [Fact]
        public async Task CodeIsExchangedOnceAndTheTokenReusedUntilItExpires()
        {
            var provider = Cloud.SignIn(_cloud, "ann");

            var first = await provider.GetAccessTokenAsync();
            // Assert.Same shows the second call returns the cached token object, and a
            // TokenRequests count of 1 shows the code was exchanged only once.
            Assert.Same(first, await provider.GetAccessTokenAsync());
            Assert.Equal(1, _cloud.TokenRequests);

            // With a zero lifetime the first token is already expired, so the second call must
            // exchange again, and the code used by the first exchange is refused.
            _cloud.TokenLifetime = TimeSpan.Zero;
            var expiring = Cloud.SignIn(_cloud, "ann");
            await expiring.GetAccessTokenAsync();
            await Assert.ThrowsAsync<UnauthorizedException>(() => expiring.GetAccessTokenAsync()); // the one-time code was dropped
        }

        [Fact]
        public async Task SignInTokenGrantGivesASessionOfTheSameUserOnce()
        {
            var signInToken = await SignInTokenApi(Cloud.SignIn(_cloud, "ann")).GetSignInTokenAsync();

            // Built from the sign-in token and the same client config that the primary provider
            // uses.
            var secondary = new SignInTokenCredentialTokenProvider(signInToken.Token, Cloud.Config(_cloud));
            Assert.NotNull((await secondary.GetAccessTokenAsync()).AccessToken);
            // The server marks the sign-in token used after one exchange, so a second provider
            // holding the same token is refused.
            Assert.True(_cloud.SignInTokens[signInToken.Token].Used);
            await Assert.ThrowsAsync<UnauthorizedException>(() => new SignInTokenCredentialTokenProvider(signInToken.Token, Cloud.Config(_cloud)).GetAccessTokenAsync());
        }

        [Fact]
        public async Task TokenServiceErrorsBecomeExceptions()
        {
            // The code is issued correctly but exchanged with the wrong client secret.
            var badSecret = new SimpleAccessTokenProvider(_cloud.IssueCode("ann", CloudServer.DefaultClientId, Cloud.RedirectUri.AbsoluteUri), Cloud.Config(_cloud, "wrong"));
            await Assert.ThrowsAsync<UnauthorizedException>(() => badSecret.GetAccessTokenAsync());

            // The code is bound to a different redirect URI from the one in Cloud.Config, so the
            // exchange is refused.
            var otherRedirect = _cloud.IssueCode("ann", CloudServer.DefaultClientId, "http://localhost/elsewhere");
            await Assert.ThrowsAsync<UnauthorizedException>(() => new SimpleAccessTokenProvider(otherRedirect, Cloud.Config(_cloud)).GetAccessTokenAsync());

            // A TestHttpServer set to answer 500 shows that unmapped statuses become
            // UnexpectedServerResponseException; the client id, secret and token passed here are
            // placeholders for that call.
            using (var broken = new TestHttpServer(500, "{}"))
            {
                var config = new AccessTokenRequestConfig("c", "s", Cloud.RedirectUri, broken.BaseUrl, new string[0]);
                await Assert.ThrowsAsync<UnexpectedServerResponseException>(() => new SignInTokenCredentialTokenProvider("t", config).GetAccessTokenAsync());
            }
        }

        [Fact]
        public async Task DomainRestrictedSignInTokensCarryTheirRestriction()
        {
            var api = SignInTokenApi(Cloud.SignIn(_cloud, "ann"));

            // Each token is looked up in the server's record, so the assertions check what the
            // server stored for it, not what the client returned.
            var plain = _cloud.SignInTokens[(await api.GetSignInTokenAsync()).Token];
            var restricted = _cloud.SignInTokens[(await api.GetDomainRestrictedSigninTokenAsync()).Token];
            var withSession = _cloud.SignInTokens[(await api.GetDomainRestrictedSigninTokenAsync("mfa")).Token];

            Assert.Equal("ann", plain.User);
            Assert.False(plain.DomainRestrictedSession);
            Assert.True(restricted.DomainRestrictedSession);
            Assert.Null(restricted.SessionAuthorizationRestriction);
            Assert.True(withSession.DomainRestrictedSession);
            Assert.Equal("mfa", withSession.SessionAuthorizationRestriction);
        }

        [Fact]
        public async Task SignInTokenRefusalsBecomeExceptions()
        {
            var signInToken = await SignInTokenApi(Cloud.SignIn(_cloud, "ann")).GetSignInTokenAsync();
            var secondary = new SignInTokenCredentialTokenProvider(signInToken.Token, Cloud.Config(_cloud));
            // A session obtained from a sign-in token may not request another one; this 403 maps
            // to UnauthorizedException, unlike the asset API's 403, which gives
            // UnexpectedServerResponseException.
            await Assert.ThrowsAsync<UnauthorizedException>(() => SignInTokenApi(secondary).GetSignInTokenAsync()); // 403

            var revoked = Cloud.SignIn(_cloud, "bob");
            // The token is fetched before revocation, so the cached and now revoked token is what
            // the API sends, and the 401 surfaces as UnexpectedServerResponseException.
            await revoked.GetAccessTokenAsync();
            _cloud.RevokeTokens("bob");
            await Assert.ThrowsAsync<UnexpectedServerResponseException>(() => SignInTokenApi(revoked).GetDomainRestrictedSigninTokenAsync()); // 401
        }

        [Fact]
        public async Task AuthenticateAddsABearerUnlessTheRequestHasAnAuthorization()
        {
            var provider = Cloud.SignIn(_cloud, "ann");
            var api = SignInTokenApi(provider);

            var request = new RestRequest("x", HttpMethod.Get);
            // The client argument is null; only the request is needed to add the header.
            await api.Authenticate(null, request);
            Assert.Equal("Bearer " + (await provider.GetAccessTokenAsync()).AccessToken, request.Parameters.Single(p => p.Name == "Authorization").Value);

            // The header name is lower case, so the check for an existing authorization ignores
            // case; a single remaining parameter proves no bearer was added.
            var own = new RestRequest("x", HttpMethod.Get).AddHeader("authorization", "Basic abc");
            await api.Authenticate(null, own);
            Assert.Equal("Basic abc", own.Parameters.Single().Value);
        }
    }
}
