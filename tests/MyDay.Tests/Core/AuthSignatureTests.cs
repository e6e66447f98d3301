/*
 * Unit tests for AuthSignature: which inputs change a signature, and which nonces count as fresh.
 */
using TORLERO.Core.Auth;

namespace MyDay.Tests.Core;

public class AuthSignatureTests
{
    /// <summary>
    /// The path and client id are fixed, and body, nonce and secret have defaults, so each test
    /// varies one input at a time.
    /// </summary>
    private static string Sign(Dictionary<string, string> query, string body = "{}", string nonce = "1", string secret = "secret") =>
        AuthSignature.CreateSignature("auth/logout", query, body, nonce, "client", secret);

    [Fact]
    public void QueryOrderDoesNotChangeTheSignature()
    {
        // The same key/value pairs added in the opposite order give the same signature.
        var a = Sign(new Dictionary<string, string> { ["refreshToken"] = "r", ["accessToken"] = "a" });
        var b = Sign(new Dictionary<string, string> { ["accessToken"] = "a", ["refreshToken"] = "r" });

        Assert.Equal(a, b);
    }

    [Fact]
    public void BodyNonceOrSecretChangeTheSignature()
    {
        var query = new Dictionary<string, string> { ["accessToken"] = "a" };
        var signature = Sign(query);

        Assert.NotEqual(signature, Sign(query, body: "{\"x\":1}"));
        Assert.NotEqual(signature, Sign(query, nonce: "2"));
        Assert.NotEqual(signature, Sign(query, secret: "other"));
    }

    [Fact]
    public void OnlyAFreshNonceIsValid()
    {
        var now = DateTimeOffset.Now;

        Assert.True(AuthSignature.IsValidNonce(AuthSignature.GenerateNonce()));
        // A nonce is a Unix time in milliseconds. One from ten minutes ago or one minute ahead is
        // rejected, while a freshly generated one passes.
        Assert.False(AuthSignature.IsValidNonce(now.AddMinutes(-10).ToUnixTimeMilliseconds()));
        Assert.False(AuthSignature.IsValidNonce(now.AddMinutes(1).ToUnixTimeMilliseconds()));
    }
}
