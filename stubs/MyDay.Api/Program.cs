// Stand-in for the MyDay API, the server the app calls under its Api:BaseUrl, which cannot be had here.
// It keeps clients, users, tokens, reset codes and to-dos in memory, checks signed calls with the core's
// AuthSignature and passwords with its rules, and "mails" reset codes by writing them to its console.
// Its answers follow ObservableRestClient.ConvertRestResponseToException: 400 {"Message"} for a refused input,
// 401 for a missing, revoked or expired access token, 403 {"Message": "...signature..."} for an unknown client
// or a bad signature, 404 for a to-do the caller does not own (403 for posting under its id).
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using Api.DTO;
using Api.DTO.Requests;
using PasswordValidatorAttribute = TORLERO.Core.Attributes.PasswordValidatorAttribute;
using TORLERO.Core.Auth;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Models;

// Each request first passes one middleware: it answers 403 for an unknown client id, or for a bad
// signature on logout, token refresh and paths under auth/login/, and turns a
// BadHttpRequestException from binding into JSON with that exception's status, before the mapped
// handlers run. Every read or write of the dictionaries below happens under a lock on gate,
// through Locked or AsUser, and AsUser first resolves the bearer token to a user. So a client
// fetches credentials first, then signs up or logs in before the to-do and account calls; tokens
// last AccessTokenLifetimeSeconds, 3600 by default.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
var app = builder.Build();
var lifetime = TimeSpan.FromSeconds(app.Configuration.GetValue("AccessTokenLifetimeSeconds", 3600));

var gate = new object();
var clients = new Dictionary<string, (string Secret, ClientInfoDto? Info)>();
var users = new Dictionary<Guid, User>();
var accessTokens = new Dictionary<string, (Guid User, DateTime Expires)>();
var refreshTokens = new Dictionary<string, Guid>();
var resetCodes = new Dictionary<Guid, ResetCode>();
var todos = new Dictionary<Guid, (Guid Owner, TodoDto Todo)>();

// Every call but auth/client/credentials names a known client; the calls the client signs must bear its signature.
app.Use(async (ctx, next) =>
{
    var path = ctx.Request.Path.Value!.Trim('/');
    try
    {
        var refusal = path == "auth/client/credentials" ? null : await CheckClient(ctx.Request, path);
        if (refusal == null) await next(ctx);
        else await Results.Json(new ErrorData(refusal), statusCode: 403).ExecuteAsync(ctx);
    }
    catch (BadHttpRequestException e)
    {
        await Results.Json(new ErrorData(e.Message), statusCode: e.StatusCode).ExecuteAsync(ctx);
    }
    Console.WriteLine($"{ctx.Request.Method} {path} -> {ctx.Response.StatusCode}");
});

async Task<string?> CheckClient(HttpRequest request, string path)
{
    var clientId = request.Headers[AuthSignature.CLIENT_ID_HEADER_KEY].ToString();
    string? secret;
    lock (gate) secret = clients.TryGetValue(clientId, out var client) ? client.Secret : null;
    if (secret == null)
        return "Unknown client: its signature cannot be checked, fetch new client credentials";
    if (!(path is "auth/logout" or "auth/token/refresh" || path.StartsWith("auth/login/")))
        return null;

    request.EnableBuffering();
    var body = await new StreamReader(request.Body, leaveOpen: true).ReadToEndAsync();
    request.Body.Position = 0;
    var nonce = request.Headers[AuthSignature.REQUEST_NONCE_HEADER_KEY].ToString();
    var query = request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
    var valid = long.TryParse(nonce, out var nonceValue) && AuthSignature.IsValidNonce(nonceValue)
        && request.Headers[AuthSignature.CLIENT_SIGNATURE_HEADER_KEY].ToString()
            == AuthSignature.CreateSignature(path, query, body, nonce, clientId, secret);
    return valid ? null : "The request signature is invalid or its nonce is stale";
}

IResult Locked(Func<IResult> act)
{
    lock (gate) return act();
}

// Runs act for the user whose live access token the call bears, else answers 401 so that the client refreshes.
IResult AsUser(HttpContext ctx, Func<User, IResult> act) => Locked(() =>
{
    var header = ctx.Request.Headers.Authorization.ToString();
    var token = header.StartsWith("Bearer ") ? header[7..] : "";
    return accessTokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow && users.TryGetValue(t.User, out var user)
        ? act(user) : Results.Unauthorized();
});

User? FindUser(string email) => users.Values.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

AccessTokenDto NewAccessToken(Guid userId)
{
    var token = new AccessTokenDto(RandomText(), DateTime.UtcNow + lifetime);
    accessTokens[token.Token] = (userId, token.ExpiresOn);
    return token;
}

LoginTokenResponse SignIn(User user, bool isNew)
{
    var access = NewAccessToken(user.Id);
    var refresh = RandomText();
    refreshTokens[refresh] = user.Id;
    return new LoginTokenResponse
    {
        AccessToken = access.Token, RefreshToken = refresh, AccessTokenExpiration = access.ExpiresOn, IsNewUser = isNew,
        User = new BasicUserDto { Id = user.Id, Name = user.Name, Email = user.Email }
    };
}

void RevokeAll(Guid userId)
{
    foreach (var t in accessTokens.Where(t => t.Value.User == userId).ToList()) accessTokens.Remove(t.Key);
    foreach (var t in refreshTokens.Where(t => t.Value == userId).ToList()) refreshTokens.Remove(t.Key);
}

TodoDto? Mine(User user, Guid id) => todos.TryGetValue(id, out var t) && t.Owner == user.Id ? t.Todo : null;

IResult Keep(User user, TodoDto todo)
{
    todo.Subtodos = (todo.Subtodos ?? []).Select(s => s.Id == Guid.Empty ? s with { Id = Guid.NewGuid() } : s).ToList();
    todo.CreatedAt ??= DateTime.UtcNow;
    todo.UpdatedAt ??= DateTime.UtcNow;
    todos[todo.Id] = (user.Id, todo);
    return Results.Ok(todo);
}

app.MapPost("auth/client/credentials", (ClientInfoDto? info) => Locked(() =>
{
    var credentials = new ClientCredentialsDto(Guid.NewGuid().ToString("N"), RandomText());
    clients[credentials.Id] = (credentials.Secret, info);
    return Results.Ok(credentials);
}));

app.MapPost("auth/signup", (SignupDto dto) => Invalid(dto) ?? Locked(() =>
{
    if (FindUser(dto.Email) != null)
        return Refuse("An account with this email exists already");
    var user = new User(Guid.NewGuid(), dto.Name, dto.Email);
    user.SetPassword(dto.Password);
    users[user.Id] = user;
    return Results.Ok(SignIn(user, true));
}));

app.MapPost("auth/login", (LoginDto dto) => Invalid(dto) ?? Locked(() =>
    FindUser(dto.Email) is { } user && user.HasPassword(dto.Password) ? Results.Ok(SignIn(user, false)) : Refuse("Wrong email or password")));

// Takes the expired access token the client still has; only the refresh token must be live.
app.MapPost("auth/token/refresh", (TokenDto dto) => Locked(() =>
{
    if (dto.RefreshToken == null || !refreshTokens.TryGetValue(dto.RefreshToken, out var userId))
        return Refuse("The refresh token is unknown or revoked: sign in again");
    if (dto.AccessToken != null && accessTokens.TryGetValue(dto.AccessToken, out var old) && old.User == userId)
        accessTokens.Remove(dto.AccessToken);
    return Results.Ok(NewAccessToken(userId));
}));

app.MapPost("auth/logout", (string? refreshToken, string? accessToken) => Locked(() =>
{
    if (refreshToken != null) refreshTokens.Remove(refreshToken);
    if (accessToken != null) accessTokens.Remove(accessToken);
    return Results.Ok();
}));

app.MapPost("auth/password/reset/request", (PasswordResetDto dto) => Invalid(dto) ?? Locked(() =>
{
    if (FindUser(dto.Email) is not { } user)
        return Refuse("No account uses this email");
    var code = RandomNumberGenerator.GetInt32(100_000).ToString("D5");
    resetCodes[user.Id] = new ResetCode(code, DateTime.UtcNow.AddMinutes(15));
    Console.WriteLine($"MAIL to {user.Email}: your MyDay password reset code is {code}");
    return Results.Ok();
}));

app.MapPost("auth/password/reset/confirm", (ConfirmPasswordResetDto dto) => Invalid(dto, dto.NewPassword) ?? Locked(() =>
{
    var user = FindUser(dto.Email);
    if (user == null || !resetCodes.TryGetValue(user.Id, out var reset) || reset.Expires < DateTime.UtcNow || reset.Tries >= 5
        || (reset.Code != dto.Code && ++reset.Tries > 0))
        return Refuse("The reset code is wrong or has expired");
    resetCodes.Remove(user.Id);
    user.SetPassword(dto.NewPassword);
    RevokeAll(user.Id);
    return Results.Ok();
}));

app.MapPost("auth/password/change/confirm", (ConfirmPasswordChangeRequest dto, HttpContext ctx) => AsUser(ctx, user =>
{
    if (Invalid(dto) is { } invalid) return invalid;
    if (!string.Equals(user.Email, dto.Email, StringComparison.OrdinalIgnoreCase))
        return Refuse("The email is not the signed-in user's");
    user.SetPassword(dto.NewPassword);
    return Results.Ok();
}));

app.MapPost("users/me/delete", (HttpContext ctx) => AsUser(ctx, user =>
{
    users.Remove(user.Id);
    resetCodes.Remove(user.Id);
    RevokeAll(user.Id);
    foreach (var t in todos.Where(t => t.Value.Owner == user.Id).ToList()) todos.Remove(t.Key);
    return Results.Ok(true);
}));

app.MapGet("todos", (HttpContext ctx) => AsUser(ctx, user =>
    Results.Ok(todos.Values.Where(t => t.Owner == user.Id).Select(t => t.Todo).ToList())));

app.MapGet("todos/{id:guid}", (Guid id, HttpContext ctx) => AsUser(ctx, user =>
    Mine(user, id) is { } todo ? Results.Ok(todo) : Results.NotFound()));

// Keeps the id the client sends (a new one for an empty id); posting one's own id again replaces that to-do.
app.MapPost("todos", (TodoDto dto, HttpContext ctx) => AsUser(ctx, user =>
{
    if (dto.Id == Guid.Empty) dto.Id = Guid.NewGuid();
    return todos.TryGetValue(dto.Id, out var t) && t.Owner != user.Id
        ? Results.Json(new ErrorData("This to-do id belongs to another user"), statusCode: 403) : Keep(user, dto);
}));

app.MapPut("todos/{id:guid}", (Guid id, TodoDto dto, HttpContext ctx) => AsUser(ctx, user =>
{
    if (Mine(user, id) == null) return Results.NotFound();
    dto.Id = id;
    return Keep(user, dto);
}));

app.MapDelete("todos/{id:guid}", (Guid id, HttpContext ctx) => AsUser(ctx, user =>
    Mine(user, id) != null && todos.Remove(id) ? Results.Ok() : Results.NotFound()));

app.Run();

static string RandomText() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

static IResult Refuse(string message) => Results.BadRequest(new ErrorData(message));

// The DTO's own attributes, then the password rules for the passwords given.
static IResult? Invalid(object dto, params string?[] passwords)
{
    var errors = new List<ValidationResult>();
    Validator.TryValidateObject(dto, new ValidationContext(dto), errors, true);
    errors.AddRange(passwords.Select(p => new PasswordValidatorAttribute().GetValidationResult(p, new ValidationContext(dto)))
        .OfType<ValidationResult>());
    return errors.Count > 0 ? Refuse(errors[0].ErrorMessage!) : null;
}

class User(Guid id, string name, string email)
{
    private byte[] _salt = [], _hash = [];
    public Guid Id { get; } = id;
    public string Name { get; } = name;
    public string Email { get; } = email;

    public void SetPassword(string password)
    {
        _salt = RandomNumberGenerator.GetBytes(16);
        _hash = Hash(password, _salt);
    }

    public bool HasPassword(string password) => CryptographicOperations.FixedTimeEquals(_hash, Hash(password, _salt));

    private static byte[] Hash(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password, salt, 10_000, HashAlgorithmName.SHA256, 32);
}

record ResetCode(string Code, DateTime Expires)
{
    public int Tries { get; set; }
}
