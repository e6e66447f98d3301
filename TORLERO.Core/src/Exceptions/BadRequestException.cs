/*
 * REST API error for a bad request, carrying only a message.
 */
namespace TORLERO.Core.Exceptions;

public class BadRequestException : RestApiException
{
    public BadRequestException(string msg) : base(msg)
    {
    }
}
