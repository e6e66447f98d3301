/*
 * REST API error for failed request validation; its message comes from the given ErrorData.
 */
using TORLERO.Core.Models;

namespace TORLERO.Core.Exceptions;

public class RequestValidationException : RestApiException
{
    public ErrorData Error { get; set; }
    public RequestValidationException(ErrorData error) : base(error.Message)
    {
        Error = error;
    }
}
