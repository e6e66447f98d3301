/*
 * An empty interface that declares no members, so implementing it requires nothing.
 */
namespace Api.DTO;

public interface IBaseDto
{
}
