/*
 * Login result: access and refresh tokens, access token expiry, new-user flag and user details.
 */
using System;

namespace TORLERO.Core.DTO.Response;

public class LoginTokenResponse
{
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public DateTime AccessTokenExpiration { get; set; }
    public bool IsNewUser { get; set; }
    public BasicUserDto User { get; set; }
}
