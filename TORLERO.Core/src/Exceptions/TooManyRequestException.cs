/*
 * Rate-limit REST API error with an optional wait time before retrying.
 */
using System;

namespace TORLERO.Core.Exceptions;

public class TooManyRequestException : RestApiException
{
    public TimeSpan? RetryAfter { get; }
    
    public TooManyRequestException(TimeSpan? retryAfter)
    {
        RetryAfter = retryAfter;
    }
}
