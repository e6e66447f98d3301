/*
 * REST API error for a request signature mismatch, with a fixed message.
 */
namespace TORLERO.Core.Exceptions;

public class SignatureInvalidException : RestApiException
{
    public SignatureInvalidException() : base("Rest api signature mismatch. This is an application error. Please contact help!")
    {
    }
}
