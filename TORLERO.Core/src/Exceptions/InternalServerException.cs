/*
 * Server-failure error that stores a status code and a reason; the reason is also the message.
 */
namespace TORLERO.Core.Exceptions;

public class InternalServerException : RestApiException
{
    /// <summary>
    /// This hides the base StatusCode, so read through a RestApiException reference the value stays
    /// zero.
    /// </summary>
    public int StatusCode { get; }
    public string Reason { get; }

    public InternalServerException(int statusCode, string reason) : base(reason)
    {
        Reason = reason;
        StatusCode = statusCode;
    }
}
