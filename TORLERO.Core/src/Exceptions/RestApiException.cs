/*
 * Base error for REST API failures that can carry an HTTP status code and server ErrorData. Each
 * constructor sets only what it receives, so StatusCode otherwise stays zero and ErrorData stays
 * null.
 */
using System;
using TORLERO.Core.Models;

namespace TORLERO.Core.Exceptions;

public class RestApiException : Exception
{
    public int StatusCode { get; set; }
    public ErrorData ErrorData { get; set; }
    public RestApiException()
    {
    }
    
    /// <summary>
    /// Null data gives a null message, and then Exception supplies its default text.
    /// </summary>
    public RestApiException(ErrorData data, int statusCode) : base(data?.Message)
    {
        StatusCode= statusCode;
        ErrorData = data;
    }
    
    public RestApiException(string msg, int statusCode) : base(msg)
    {
        StatusCode= statusCode;

    }
    
    public RestApiException(string msg) : base(msg)
    {
    }
    
    public RestApiException(string msg, Exception inner) : base(msg, inner)
    {
    }
}
