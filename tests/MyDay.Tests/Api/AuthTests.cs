/*
 * Covers sign-up, sign-in, logout, request signatures, password reset and token refresh against
 * the API process that StandIn runs, using the app's own client core from AppClient. Each test
 * starts an app host pointed at that process and makes calls through Rest, which turns refusals
 * into alerts. It then reads the process log lines written after a Mark to check which requests
 * went out and in what order. AuthTests share one StandIn through the collection.
 * TokenRefreshTests get their own ShortLivedStandIn, whose access tokens last one second.
 */
using System.Reactive.Linq;
using Api.DTO;
using MyDay.Tests.App;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.Extensions;
using static MyDay.Tests.Api.AppClient;

namespace MyDay.Tests.Api;

/// <summary>
/// Joining the StandIn collection makes every test class in it share one API process instead of
/// each starting its own.
/// </summary>
[Collection(nameof(StandIn))]
public class AuthTests(StandIn standIn)
{
    [Fact]
    public async Task ClientCredentialsAreFetchedOnceAndReused()
    {
        using var host = standIn.StartApp();
        var email = AppDriver.NewEmail();
        // The mark is taken before the first call, so the expected list starts with the
        // credentials request the fresh app makes before sign-up. Any second credentials request
        // would break the equality below.
        var mark = standIn.Mark();

        await SignUp(email);
        await Rest.Get<List<TodoDto>>("todos");
        await Login(email, Password);

        // Log lines arrive through the process output handler, so the comparison waits until the
        // login line has been read.
        standIn.WaitFor("POST auth/login -> 200", mark);
        Assert.Equal(["POST auth/client/credentials -> 200", "POST auth/signup -> 200", "GET todos -> 200", "POST auth/login -> 200"],
            standIn.LinesSince(mark));
    }

    [Fact]
    public async Task SignUpThenSignIn()
    {
        using var host = standIn.StartApp();
        var email = AppDriver.NewEmail();

        var signup = await SignUp(email);
        var login = await Login(email, Password);

        // The same account answers both calls, but only the sign-up reports a new user.
        Assert.True(signup.IsNewUser);
        Assert.False(login.IsNewUser);
        Assert.Equal((signup.User.Id, email), (login.User.Id, login.User.Email));
        Assert.Equal("Wrong email or password", await host.Refused(Rest.Login(new LoginDto { Email = email, Password = "Wrong1!x" })));
        // A second sign-up with the same email and a weak password is answered with the password
        // rule message.
        Assert.Equal("Password must be at least 6 characters long and must contain an uppercase letter, a number, a special character",
            await host.Refused(Rest.SignupAndLogin(new SignupDto { Name = "Again", Email = email, Password = "weak", ConfirmPassword = "weak" })));
    }

    [Fact]
    public async Task SignedLogoutRevokesBothTokens()
    {
        using var host = standIn.StartApp();
        var token = await SignUp(AppDriver.NewEmail());

        // Both tokens are passed to logout, so the checks below can see each one refused
        // afterwards.
        await Rest.Logout(token.RefreshToken, token.AccessToken);

        // The access token is refused, so is the refresh token, and the app is asked to sign in again.
        Assert.Empty(await Rest.Get<List<TodoDto>>("todos").ToList());
        await host.WaitUntilAsync(() => host.Alerts.Any(a => a.Message == "Login Required"));
    }

    [Fact]
    public async Task TamperedSignatureIsRefusedThenRecoveredByNewCredentials()
    {
        using var host = standIn.StartApp();
        var token = await SignUp(AppDriver.NewEmail());
        // The current credentials id is kept so the test can show it was replaced after recovery.
        var credentials = Session.ClientCredentials.Id;
        var mark = standIn.Mark();

        // A wrong secret makes the next signed request fail with 403. The expected log then shows
        // one new credentials fetch and a repeated logout that succeeds.
        Client.ClientSecret = "tampered";
        await Rest.Logout(token.RefreshToken, token.AccessToken);

        standIn.WaitFor("POST auth/logout -> 200", mark);
        Assert.Equal(["POST auth/logout -> 403", "POST auth/client/credentials -> 200", "POST auth/logout -> 200"], standIn.LinesSince(mark));
        Assert.NotEqual(credentials, Session.ClientCredentials.Id);
    }

    [Fact]
    public async Task PasswordIsResetWithTheMailedCode()
    {
        using var host = standIn.StartApp();
        var email = AppDriver.NewEmail();
        await SignUp(email);

        await Rest.Post<string>("auth/password/reset/request", new PasswordResetDto { Email = email });
        // The reset code is taken as the last five characters of the mail log line. With mark 0
        // the whole log is searched, which works because each email is unique.
        var code = standIn.WaitFor($"MAIL to {email}:")[^5..];
        var confirm = new ConfirmPasswordResetDto { Email = email, Code = code, NewPassword = "Renewed2@", NewPasswordConfirmed = "Renewed2@" };
        await Rest.Post<string>("auth/password/reset/confirm", confirm);

        Assert.Equal(email, (await Login(email, "Renewed2@")).User.Email);
        Assert.Equal("Wrong email or password", await host.Refused(Rest.Login(new LoginDto { Email = email, Password = Password })));
        // Sending the same confirm request again after it succeeded is refused, so a used code
        // cannot reset the password twice.
        Assert.Equal("The reset code is wrong or has expired", await host.Refused(Rest.Post<string>("auth/password/reset/confirm", confirm)));
    }
}

/// <summary>
/// As a class fixture instead of a collection member, this class gets its own ShortLivedStandIn
/// with one-second access tokens.
/// </summary>
public class TokenRefreshTests(ShortLivedStandIn standIn) : IClassFixture<ShortLivedStandIn>
{
    [Fact]
    public async Task ExpiredAccessTokenIsRefreshedAndTheCallRepeated()
    {
        using var host = standIn.StartApp();
        var token = await SignUp(AppDriver.NewEmail());
        // Waiting 1200 ms outlasts the one-second token lifetime, so the server refuses the token
        // that was issued at sign-up.
        await Task.Delay(1200);
        // The client takes the token for live, so the stand-in's 401 is what makes it refresh.
        Client.AccessTokenExpiresOn = DateTime.UtcNow.AddHours(1);
        var mark = standIn.Mark();

        Assert.Empty(await Rest.Get<List<TodoDto>>("todos"));

        standIn.WaitFor("GET todos -> 200", mark);
        Assert.Equal(["GET todos -> 401", "POST auth/token/refresh -> 200", "GET todos -> 200"], standIn.LinesSince(mark));
        // After the refresh the session holds a new access token, not the one from sign-up.
        Assert.NotEqual(token.AccessToken, Session.Data!.AccessToken);
    }
}
