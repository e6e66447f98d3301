/*
 * Holds a client id and secret set at construction, though the properties themselves are nullable.
 */
namespace Api.DTO.Response.Auth
{
	public class ClientCredentialsResponse
	{
        public string? Id { get; set; }
        public string? Secret { get; set; }

        public ClientCredentialsResponse(string id, string secret)
        {
            this.Id = id;
            this.Secret = secret;
        }
    }
}
