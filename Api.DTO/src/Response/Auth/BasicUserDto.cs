/*
 * Minimal user identity returned with auth responses: id, name and email.
 */
namespace Api.DTO.Response.Auth;

public record BasicUserDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
}
