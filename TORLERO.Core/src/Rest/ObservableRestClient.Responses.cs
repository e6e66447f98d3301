/*
 * Turns a finished RestSharp response into one of the core's exceptions, or null when the status
 * is 2xx. Transport failures are checked first, before any status is read. For error statuses, the
 * body is parsed as JSON ErrorData, and whether that succeeds picks between a typed exception and
 * one carrying the raw content.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using RestSharp;
using TORLERO.Core.Exceptions;
using TORLERO.Core.Models;

namespace TORLERO.Core.Rest
{
    public partial class ObservableRestClient
    {
        /// <summary>
        /// Null for a successful response, else the core's exception for what the server answered.
        /// </summary>
        internal static Exception? ConvertRestResponseToException(IRestResponse response)
        {
            // A zero status code means no HTTP status was received, so it is treated as a
            // transport failure even when the response reports completed.
            if (response.ResponseStatus != ResponseStatus.Completed || response.StatusCode == 0)
            {
                return new ServerConnectionException(response.ErrorMessage ?? "The server could not be reached", response.ErrorException);
            }

            var status = (int)response.StatusCode;
            // Any 2xx status counts as success, including 204, and the body is never parsed.
            if (status is >= 200 and < 300)
            {
                return null;
            }

            var error = ReadErrorData(response.Content);
            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    return error != null
                        ? new RequestValidationException(error)
                        : new BadRequestException(response.Content);
                case HttpStatusCode.Unauthorized:
                    return new UnauthorizedRequestException();
                case HttpStatusCode.Forbidden:
                    // A 403 whose message mentions "signature" in any case gets its own exception.
                    // Otherwise the message, or the raw body when there is none, is carried.
                    return error?.Message?.Contains("signature", StringComparison.OrdinalIgnoreCase) == true
                        ? new SignatureInvalidException()
                        : new ForbiddenRequestException(error?.Message ?? response.Content);
                case HttpStatusCode.NotFound:
                    return new NotFoundException();
                case HttpStatusCode.TooManyRequests:
                    var retryAfter = response.Headers
                        .FirstOrDefault(h => string.Equals(h.Name, "Retry-After", StringComparison.OrdinalIgnoreCase))?.Value?.ToString();
                    // Retry-After is read only as whole seconds, so "30" gives 30 seconds. A date
                    // value or a missing header fails to parse and passes null.
                    return new TooManyRequestException(int.TryParse(retryAfter, out var seconds) ? TimeSpan.FromSeconds(seconds) : null);
            }

            // Only statuses the switch did not handle get here, so 502 keeps its status, while a
            // 409 falls through to the generic exception.
            if (status >= 500)
            {
                return new InternalServerException(status, error?.Message ?? response.StatusDescription);
            }

            return error != null ? new RestApiException(error, status) : new RestApiException(response.Content, status);
        }

        private static ErrorData? ReadErrorData(string content)
        {
            try
            {
                var error = JsonConvert.DeserializeObject<ErrorData>(content);
                // A body that parses but has no message, such as "{}", counts as no error data, so
                // callers fall back to the raw content.
                return string.IsNullOrEmpty(error?.Message) ? null : error;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
