/*
 * A request record with no members, so it carries no data.
 */
namespace Api.DTO.Requests;

public record DeleteAccountRequest
{
}
