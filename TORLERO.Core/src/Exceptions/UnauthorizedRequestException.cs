/*
 * Unauthorized-request error that derives from Exception, outside the RestApiException hierarchy.
 */
namespace TORLERO.Core.Exceptions;

public class UnauthorizedRequestException : System.Exception
{
    public UnauthorizedRequestException()
    {
    }
}
