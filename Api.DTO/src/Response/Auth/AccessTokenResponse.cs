/*
 * Carries an issued token and its expiry time, both supplied through the constructor.
 */
using System;
namespace Api.DTO.Response.Auth
{
	public class AccessTokenResponse
	{
        public string Token { get;set;}
        public DateTime ExpiresOn { get; set; }

        public AccessTokenResponse(string token, DateTime expiresOn)
        {
            this.Token = token;
            this.ExpiresOn = expiresOn;
        }
    }
}
