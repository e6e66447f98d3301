/*
 * A pair of access and refresh token strings.
 */
namespace TORLERO.Core.DTO.Request;

public class TokenDto
{
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
}
