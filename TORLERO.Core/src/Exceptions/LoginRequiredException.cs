/*
 * Signals that a login is required; it derives from Exception, not RestApiException.
 */
namespace TORLERO.Core.Exceptions;

public class LoginRequiredException : System.Exception
{
    public LoginRequiredException()
    {
    }
}
