/*
 * REST API error for a missing resource, with no message.
 */
namespace TORLERO.Core.Exceptions;

public class NotFoundException : RestApiException
{
   
    public NotFoundException()
    {
    }
}
