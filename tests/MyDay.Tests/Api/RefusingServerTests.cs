/*
 * Checks that the client's automatic repeats end when the server keeps refusing. FixedAnswers is
 * an in-process HttpListener that gives each path one set status and body and logs every request.
 * Each test starts the app against its BaseUrl and calls Client.Execute directly, without the Rest
 * wrapper. It then expects the refusal exception and compares the logged requests to see exactly
 * how many attempts were made.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text;
using MyDay.Tests.App;
using TORLERO.Core.Exceptions;
using TORLERO.Core.Models;
using static MyDay.Tests.Api.AppClient;

namespace MyDay.Tests.Api;

/// <summary>A server on a free loopback port that answers each path with one fixed status and body, and logs "METHOD path -> status".</summary>
public sealed class FixedAnswers : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<string> _lines = new();

    public string BaseUrl { get; }

    public FixedAnswers(Dictionary<string, (int Status, string Body)> answers)
    {
        // Port 0 lets the system choose a free port. The TcpListener is stopped at once so the
        // HttpListener can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        BaseUrl = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                // Slashes are trimmed so request paths match keys written as "auth/logout", with
                // no leading slash.
                var path = context.Request.Url!.AbsolutePath.Trim('/');
                // Any path missing from the dictionary is answered 404 with an empty body.
                var (status, body) = answers.TryGetValue(path, out var answer) ? answer : (404, "");
                // The serving loop runs on a pool thread while tests read Lines, so both sides
                // lock the list.
                lock (_lines) _lines.Add($"{context.Request.HttpMethod} {path} -> {status}");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
                context.Response.Close();
            }
        });
    }

    public List<string> Lines
    {
        // A copy is returned so callers can enumerate it while the loop keeps adding.
        get { lock (_lines) return _lines.ToList(); }
    }

    /// <summary>
    /// Closing the listener clears IsListening, which the serving loop checks before each wait.
    /// </summary>
    public void Dispose() => _listener.Close();
}

/// <summary>Job 19's repeats where the server keeps refusing: each ends with the refusal instead of repeating without end.</summary>
public class RefusingServerTests
{
    /// <summary>
    /// Every credentials request gets this same id and secret.
    /// </summary>
    private const string Credentials = "{\"Id\":\"client\",\"Secret\":\"secret\"}";

    [Fact]
    public async Task A_signature_still_refused_with_new_credentials_ends_the_call()
    {
        using var server = new FixedAnswers(new()
        {
            ["auth/client/credentials"] = (200, Credentials),
            ["auth/logout"] = (403, "{\"Message\":\"The request signature is invalid\"}"),
        });
        using var host = AppDriver.StartApp(server.BaseUrl);

        // The timeout turns a call that repeats without end into a failure after 10 seconds
        // instead of a hung test.
        await Assert.ThrowsAsync<SignatureInvalidException>(async () =>
            await Client.Execute<string>(HttpMethod.Post, "auth/logout").Timeout(TimeSpan.FromSeconds(10)));

        // There is one credentials refetch and one repeated logout. The second 403 then ends the
        // call, with no third attempt.
        Assert.Equal(["POST auth/client/credentials -> 200", "POST auth/logout -> 403", "POST auth/client/credentials -> 200", "POST auth/logout -> 403"],
            server.Lines);
    }

    [Fact]
    public async Task A_refused_token_refresh_is_not_itself_refreshed()
    {
        using var server = new FixedAnswers(new()
        {
            ["auth/client/credentials"] = (200, Credentials),
            ["todos"] = (401, ""),
            ["auth/token/refresh"] = (401, ""),
        });
        using var host = AppDriver.StartApp(server.BaseUrl);
        // The session is set directly with an expiry an hour away, so the client sends the token
        // as it is and only the 401 can start a refresh.
        await Session.SetSession(new SessionData("access", "refresh", DateTime.UtcNow.AddHours(1), null));

        await Assert.ThrowsAsync<UnauthorizedRequestException>(async () =>
            await Client.Execute<string>(HttpMethod.Get, "todos").Timeout(TimeSpan.FromSeconds(10)));

        Assert.Equal(["POST auth/client/credentials -> 200", "GET todos -> 401", "POST auth/token/refresh -> 401"], server.Lines);
    }
}
