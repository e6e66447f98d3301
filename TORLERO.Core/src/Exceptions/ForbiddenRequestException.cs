/*
 * REST API error for a forbidden request, carrying only a message.
 */
namespace TORLERO.Core.Exceptions;

public class ForbiddenRequestException : RestApiException
{
    public ForbiddenRequestException(string msg) : base(msg)
    {
    }
}
