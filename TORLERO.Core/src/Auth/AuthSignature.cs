/*
 * Builds request-signing values: an HMAC-SHA256 signature, keyed by the client secret, over a
 * sorted, comma-joined list of request parts. It also makes a millisecond timestamp nonce that is
 * accepted only up to five minutes after it was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TORLERO.Core.Auth;

public class AuthSignature
{
    /// <summary>
    /// Header key names kept as constants; CreateSignature itself does not read them.
    /// </summary>
    public const string CLIENT_ID_HEADER_KEY = "X-Client-Id";
    public const string REQUEST_NONCE_HEADER_KEY = "X-Request-Nonce";
    public const string CLIENT_SIGNATURE_HEADER_KEY = "X-Client-Signature";
    
    
    public static string CreateSignature(string queryPath, Dictionary<string, string> queryParams, string requestBody, string requestNonce, string clientId, string clientSecret)
    {
        if (requestNonce == null)
        {
            throw new ArgumentNullException(nameof(requestNonce));
        }
        if (clientSecret == null)
        {
            throw new ArgumentNullException(nameof(clientSecret));
        }

        if (clientId == null)
        {
            throw new ArgumentNullException(nameof(clientId));
        }
        // Trimming slashes and spaces makes "/items/" and "items" sign the same way.
        queryPath = queryPath.Trim('/', ' ');
        var all = CombineAll(queryPath, queryParams, requestBody, requestNonce, clientId);
        using var alg = new HMACSHA256(Encoding.UTF8.GetBytes(clientSecret));
        var hash = alg.ComputeHash(Encoding.UTF8.GetBytes(all));
        return Convert.ToBase64String(hash);
    }

    private static string CombineAll(string path, Dictionary<string, string> queryParams, string requestBody, string requestNonce, string clientId)
    {
        // Parts are sorted by the default string order before joining, so path "b" with param
        // "a=1" gives "a=1,b". The order of the query parameters therefore does not change the
        // signature.
        var all = new List<string>() { path, clientId, requestBody, requestNonce };
        all.AddRange(queryParams.Select(p => p.Key + "="+p.Value));
        return string.Join(",", all.OrderBy(item => item));
    }

    public static long GenerateNonce()
    {
        // The nonce is milliseconds since the Unix epoch.
        return DateTimeOffset.Now.ToUnixTimeMilliseconds();
    }

    public static bool IsValidNonce(long nonce)
    {
        var span = DateTimeOffset.Now.Subtract(DateTimeOffset.FromUnixTimeMilliseconds(nonce));
        // A future nonce gives a negative span and is rejected, and one made six minutes ago gives
        // 6 and is also rejected.
        return span.TotalMinutes is >= 0 and <= 5;
    }
}
