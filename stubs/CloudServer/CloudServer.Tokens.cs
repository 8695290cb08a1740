// Stand-in for the ObsaDex token service (STS): sign-in codes, access tokens (authorization_code and signin_token
// grants) and one-time sign-in tokens, all kept in memory.
using System;
using System.Collections.Generic;

namespace ObsaDex.Stubs
{
    public sealed partial class CloudServer
    {
        public const string DefaultClientId = "obsadex-example";
        public const string DefaultClientSecret = "example-secret";

        private readonly Dictionary<string, string> _clients = new Dictionary<string, string> { { DefaultClientId, DefaultClientSecret } };
        private readonly Dictionary<string, string[]> _codes = new Dictionary<string, string[]>();
        private readonly Dictionary<string, IssuedToken> _tokens = new Dictionary<string, IssuedToken>();

        /// <summary>How long an access token lasts (expires_in).</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>How many times the token endpoint was called.</summary>
        public int TokenRequests { get; private set; }

        /// <summary>The sign-in tokens made, by token.</summary>
        public Dictionary<string, SignInTokenRecord> SignInTokens { get; } = new Dictionary<string, SignInTokenRecord>();

        /// <summary>Signs the user in as the sign-in page would and returns the one-time code for the client.</summary>
        public string IssueCode(string user, string clientId, string redirectUri)
        {
            lock (_sync)
            {
                var code = NewId();
                _codes[code] = new[] { user, clientId, redirectUri };
                return code;
            }
        }

        /// <summary>Makes every access token of the user invalid.</summary>
        public void RevokeTokens(string user)
        {
            lock (_sync)
            {
                foreach (var token in _tokens.Values)
                {
                    if (token.User == user)
                    {
                        token.ExpiresAt = DateTime.MinValue;
                    }
                }
            }
        }

        private string UserOf(string accessToken)
        {
            lock (_sync)
            {
                return accessToken != null && _tokens.TryGetValue(accessToken, out var token) && token.ExpiresAt > DateTime.UtcNow ? token.User : null;
            }
        }

        // The sign-in page: signs in the user named by login_hint and redirects to the client with a code.
        [Route("GET", "/oauth/v1/Authorize")]
        private CloudResponse Authorize(CloudRequest request)
        {
            var clientId = request.Query["client_id"];
            var redirectUri = request.Query["redirect_uri"];
            var user = request.Query["login_hint"];
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(redirectUri) || !IsClient(clientId))
            {
                return CloudResponse.Error(400, "login_hint, redirect_uri and a known client_id are required");
            }

            var location = redirectUri + (redirectUri.Contains("?") ? "&" : "?") + "code=" + IssueCode(user, clientId, redirectUri);
            return new CloudResponse(302, "text/plain", null) { Location = location };
        }

        [Route("POST", "/oauth/v1/Token")]
        private CloudResponse Token(CloudRequest request)
        {
            var form = request.Form();
            form.TryGetValue("client_id", out var clientId);
            form.TryGetValue("client_secret", out var clientSecret);
            form.TryGetValue("grant_type", out var grantType);
            lock (_sync)
            {
                TokenRequests++;
                if (clientId == null || !_clients.TryGetValue(clientId, out var secret) || secret != clientSecret)
                {
                    return CloudResponse.Json(401, new { error = "invalid_client", message = "unknown client or wrong secret" });
                }

                string user;
                var viaSignIn = false;
                if (grantType == "authorization_code")
                {
                    form.TryGetValue("code", out var code);
                    form.TryGetValue("redirect_uri", out var redirectUri);
                    if (code == null || !_codes.TryGetValue(code, out var grant) || grant[1] != clientId || grant[2] != redirectUri)
                    {
                        return CloudResponse.Json(400, new { error = "invalid_grant", message = "unknown or used code, or another client or redirect_uri" });
                    }

                    _codes.Remove(code);
                    user = grant[0];
                }
                else if (grantType == "signin_token")
                {
                    form.TryGetValue("signin_token", out var signInToken);
                    user = RedeemSignInToken(signInToken);
                    if (user == null)
                    {
                        return CloudResponse.Json(400, new { error = "invalid_grant", message = "unknown, used or expired sign-in token" });
                    }

                    viaSignIn = true;
                }
                else
                {
                    return CloudResponse.Json(400, new { error = "unsupported_grant_type", message = "grant_type " + grantType });
                }

                var accessToken = NewId();
                _tokens[accessToken] = new IssuedToken { User = user, ExpiresAt = DateTime.UtcNow + TokenLifetime, ViaSignIn = viaSignIn };
                form.TryGetValue("scope", out var scope);
                return CloudResponse.Json(200, new { access_token = accessToken, token_type = "bearer", expires_in = (int)TokenLifetime.TotalSeconds, scope });
            }
        }

        // A one-time sign-in token for the bearer's session; a session that itself came from a sign-in token may not make one.
        [Route("POST", "/oauth/v1/SignInToken")]
        private CloudResponse SignInToken(CloudRequest request)
        {
            if (request.User == null)
            {
                return CloudResponse.Error(401, "a valid bearer token is required");
            }

            var form = request.Form();
            lock (_sync)
            {
                if (_tokens[request.BearerToken].ViaSignIn)
                {
                    return CloudResponse.Error(403, "a session made from a sign-in token cannot make another");
                }

                form.TryGetValue("session_authorization_restriction", out var restriction);
                var token = NewId();
                SignInTokens[token] = new SignInTokenRecord
                {
                    User = request.User,
                    ExpiresAt = DateTime.UtcNow.AddMinutes(5),
                    DomainRestrictedSession = form.TryGetValue("domain_restricted_session", out var restricted) && restricted == "true",
                    SessionAuthorizationRestriction = restriction
                };
                return CloudResponse.Json(201, new { signin_token = token, expires_in = 300 });
            }
        }

        // The user a one-time sign-in token names, the token used up; null when it is unknown, used or expired. Called under _sync.
        private string RedeemSignInToken(string signInToken)
        {
            if (signInToken == null || !SignInTokens.TryGetValue(signInToken, out var record) || record.Used || record.ExpiresAt <= DateTime.UtcNow)
            {
                return null;
            }

            record.Used = true;
            return record.User;
        }

        private bool IsClient(string clientId)
        {
            lock (_sync)
            {
                return clientId != null && _clients.ContainsKey(clientId);
            }
        }

        private sealed class IssuedToken
        {
            public string User;
            public DateTime ExpiresAt;
            public bool ViaSignIn;
        }

        public sealed class SignInTokenRecord
        {
            public string User { get; set; }
            public DateTime ExpiresAt { get; set; }
            public bool Used { get; set; }
            public bool DomainRestrictedSession { get; set; }
            public string SessionAuthorizationRestriction { get; set; }
        }
    }
}
