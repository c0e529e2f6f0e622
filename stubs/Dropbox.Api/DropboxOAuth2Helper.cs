// Stand-in for the Dropbox.Api package's OAuth2 helper, written from what Container's
// DropboxAuthView calls: the authorize address for the token flow and the parsing of the redirect
// that carries the token in its fragment. The stand-in serves no sign-in page; the address points
// at this machine (http://localhost/oauth2/authorize), never at the real service.
using System;

namespace Dropbox.Api
{
    public enum OAuthResponseType
    {
        /// <summary>
        /// The token comes back in the redirect's fragment.
        /// </summary>
        Token
    }

    /// <summary>
    /// What the redirect's fragment carries.
    /// </summary>
    public class OAuth2Response
    {
        public OAuth2Response(string accessToken, string state)
        {
            this.AccessToken = accessToken;
            this.State = state;
        }

        public string AccessToken { get; private set; }

        public string State { get; private set; }
    }

    public static class DropboxOAuth2Helper
    {
        private const string AuthorizeAddress = "http://localhost/oauth2/authorize";

        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri,
            string state, bool forceReapprove, bool disableSignup)
        {
            return new Uri(string.Format("{0}?response_type=token&client_id={1}&redirect_uri={2}&state={3}&force_reapprove={4}&disable_signup={5}",
                AuthorizeAddress,
                Uri.EscapeDataString(clientId),
                Uri.EscapeDataString(redirectUri),
                Uri.EscapeDataString(state),
                forceReapprove.ToString().ToLower(),
                disableSignup.ToString().ToLower()));
        }

        /// <summary>
        /// Example: "...redirect_receiver#access_token=T&amp;token_type=bearer&amp;state=S" gives T and S.
        /// Throws when the fragment carries no token (a refused or failed sign-in).
        /// </summary>
        public static OAuth2Response ParseTokenFragment(Uri redirectedUri)
        {
            string accessToken = null;
            string state = null;
            foreach (string pair in redirectedUri.Fragment.TrimStart('#').Split('&'))
            {
                string[] keyValue = pair.Split(new[] { '=' }, 2);
                string value = keyValue.Length == 2 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty;
                if (keyValue[0] == "access_token")
                {
                    accessToken = value;
                }
                else if (keyValue[0] == "state")
                {
                    state = value;
                }
            }

            if (string.IsNullOrEmpty(accessToken))
            {
                throw new ArgumentException("The redirect carries no access token: " + redirectedUri);
            }

            return new OAuth2Response(accessToken, state);
        }
    }
}
