/*
 * Bundles the access token, refresh token, access-token expiry and user details of a signed-in
 * session. It can be built empty, from a login token response, or from separate values.
 */
using System;
using TORLERO.Core.DTO.Response;

namespace TORLERO.Core.Models
{
    public class SessionData
    {
        public SessionData()
        {
        }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime AccessTokenExpiresOn { get; set; }
        public BasicUserDto UserInfo { get; set; }

        /// <summary>
        /// Copies all four values straight from the login response, so a null response throws a
        /// NullReferenceException.
        /// </summary>
        public SessionData(LoginTokenResponse loginToken)
        {
            AccessToken = loginToken.AccessToken;
            RefreshToken = loginToken.RefreshToken;
            UserInfo = loginToken.User;
            AccessTokenExpiresOn = loginToken.AccessTokenExpiration;
        }

        public SessionData(string accessToken, string refreshToken, DateTime accessTokenExpires, BasicUserDto userInfo)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            UserInfo = userInfo;
            AccessTokenExpiresOn = accessTokenExpires;
        }
    }
}
