/*
 * Checks how ObservableRestClient.ConvertRestResponseToException maps a RestSharp response to an
 * exception, based on transport status, HTTP status, body and headers. Response builds a completed
 * response with a chosen status, content and headers, and each test checks the exception type it
 * produces.
 */
using System.Net;
using RestSharp;
using TORLERO.Core.Exceptions;
using TORLERO.Core.Rest;

namespace MyDay.Tests.Core;

public class RestResponseTests
{
    private static IRestResponse Response(HttpStatusCode status, string content = "", params (string Name, string Value)[] headers)
    {
        // Completed means the mapping goes by status code. The connection-error test sets Error
        // instead.
        var response = new RestResponse
        {
            ResponseStatus = ResponseStatus.Completed,
            StatusCode = status,
            Content = content
        };
        foreach (var (name, value) in headers)
        {
            // Headers are added as HttpHeader parameters, which is where Retry-After is read from.
            response.Headers.Add(new Parameter(name, value, ParameterType.HttpHeader));
        }
        return response;
    }

    [Fact]
    public void SuccessGivesNoException()
    {
        Assert.Null(ObservableRestClient.ConvertRestResponseToException(Response(HttpStatusCode.OK, "{}")));
    }

    [Fact]
    public void NoAnswerIsAConnectionError()
    {
        var response = new RestResponse { ResponseStatus = ResponseStatus.Error, ErrorMessage = "refused" };

        var ex = Assert.IsType<ServerConnectionException>(ObservableRestClient.ConvertRestResponseToException(response));
        Assert.Equal("refused", ex.Message);
    }

    [Fact]
    public void BadRequestWithErrorDataIsAValidationError()
    {
        var ex = ObservableRestClient.ConvertRestResponseToException(Response(HttpStatusCode.BadRequest, "{\"Message\":\"Email is taken\"}"));

        Assert.Equal("Email is taken", Assert.IsType<RequestValidationException>(ex).Error.Message);
        // A 400 whose body is not JSON falls back to the plain BadRequestException.
        Assert.IsType<BadRequestException>(ObservableRestClient.ConvertRestResponseToException(Response(HttpStatusCode.BadRequest, "not json")));
    }

    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, typeof(UnauthorizedRequestException))]
    [InlineData(HttpStatusCode.NotFound, typeof(NotFoundException))]
    [InlineData(HttpStatusCode.InternalServerError, typeof(InternalServerException))]
    public void StatusGivesItsException(HttpStatusCode status, Type expected)
    {
        Assert.IsType(expected, ObservableRestClient.ConvertRestResponseToException(Response(status)));
    }

    [Fact]
    public void ForbiddenTellsARefusedSignatureApart()
    {
        // Both responses are 403, but they differ in the body message. The signature message gives
        // SignatureInvalidException, and any other message gives ForbiddenRequestException
        // carrying that message.
        var signature = ObservableRestClient.ConvertRestResponseToException(Response(HttpStatusCode.Forbidden, "{\"Message\":\"Request signature is invalid\"}"));
        var forbidden = ObservableRestClient.ConvertRestResponseToException(Response(HttpStatusCode.Forbidden, "{\"Message\":\"Not yours\"}"));

        Assert.IsType<SignatureInvalidException>(signature);
        Assert.Equal("Not yours", Assert.IsType<ForbiddenRequestException>(forbidden).Message);
    }

    [Fact]
    public void TooManyRequestsCarriesRetryAfter()
    {
        var ex = ObservableRestClient.ConvertRestResponseToException(Response(HttpStatusCode.TooManyRequests, "", ("Retry-After", "7")));

        // The header value "7" becomes a RetryAfter of seven seconds.
        Assert.Equal(TimeSpan.FromSeconds(7), Assert.IsType<TooManyRequestException>(ex).RetryAfter);
    }
}
