/*
 * REST API error for a response body that could not be parsed, keeping the status code and the
 * parsing exception.
 */
using System;

namespace TORLERO.Core.Exceptions;

public class ResponseDeserializationException : RestApiException
{
    public int StatusCode { get; }
    public ResponseDeserializationException(int statusCode, Exception innerException) : base("json exception", innerException)
    {
        StatusCode = statusCode;
    }
}
