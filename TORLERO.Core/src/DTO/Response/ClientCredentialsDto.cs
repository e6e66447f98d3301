/*
 * Client id and secret pair, both given to the constructor.
 */
namespace TORLERO.Core.DTO.Response;

public class ClientCredentialsDto
{
    public string Id { get; set; }
    public string Secret { get; set; }

    public ClientCredentialsDto(string id, string secret)
    {
        Id = id;
        Secret = secret;
    }
}
