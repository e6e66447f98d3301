/*
 * Access token string with its expiry time, both set by the constructor.
 */
using System;

namespace TORLERO.Core.DTO.Response;

public class AccessTokenDto
{
    public string Token { get; set; }
    public DateTime ExpiresOn { get; set; }

    public AccessTokenDto(string token, DateTime expiresOn)
    {
        Token = token;
        ExpiresOn = expiresOn;
    }
}
