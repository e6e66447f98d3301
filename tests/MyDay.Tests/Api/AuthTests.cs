using System.Reactive.Linq;
using Api.DTO;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.Extensions;

namespace MyDay.Tests.Api;

[Collection(nameof(StandIn))]
public class AuthTests(StandIn standIn)
{
    [Fact]
    public async Task ClientCredentialsAreFetchedOnceAndReused()
    {
        var app = new TestApp(standIn);
        var email = TestApp.NewEmail();
        var mark = standIn.Mark();

        await app.SignUp(email);
        await app.Rest.Get<List<TodoDto>>("todos");
        await app.Login(email, TestApp.Password);

        standIn.WaitFor("POST auth/login -> 200", mark);
        Assert.Equal(["POST auth/client/credentials -> 200", "POST auth/signup -> 200", "GET todos -> 200", "POST auth/login -> 200"],
            standIn.LinesSince(mark));
    }

    [Fact]
    public async Task SignUpThenSignIn()
    {
        var app = new TestApp(standIn);
        var email = TestApp.NewEmail();

        var signup = await app.SignUp(email);
        var login = await app.Login(email, TestApp.Password);
        var refused = await app.Login(email, "Wrong1!x");
        var again = await app.Rest.SignupAndLogin(new SignupDto { Name = "Again", Email = email, Password = "weak", ConfirmPassword = "weak" }).ToList();

        Assert.True(signup.IsNewUser);
        Assert.False(login!.IsNewUser);
        Assert.Equal((signup.User.Id, email), (login.User.Id, login.User.Email));
        Assert.Null(refused);
        Assert.Empty(again);
        Assert.Equal(["alert: Wrong email or password",
            "alert: Password must be at least 6 characters long and must contain an uppercase letter, a number, a special character"],
            app.Interaction.Shown);
    }

    [Fact]
    public async Task SignedLogoutRevokesBothTokens()
    {
        var app = new TestApp(standIn);
        var token = await app.SignUp(TestApp.NewEmail());

        await app.Rest.Logout(token.RefreshToken, token.AccessToken);

        // The access token is refused, so is the refresh token, and the app is asked to sign in again.
        Assert.Empty(await app.Rest.Get<List<TodoDto>>("todos").ToList());
        Assert.Equal(["login"], app.Interaction.Shown);
    }

    [Fact]
    public async Task TamperedSignatureIsRefusedThenRecoveredByNewCredentials()
    {
        var app = new TestApp(standIn);
        var token = await app.SignUp(TestApp.NewEmail());
        var credentials = app.Session.ClientCredentials.Id;
        var mark = standIn.Mark();

        app.Client.ClientSecret = "tampered";
        await app.Rest.Logout(token.RefreshToken, token.AccessToken);

        standIn.WaitFor("POST auth/logout -> 200", mark);
        Assert.Equal(["POST auth/logout -> 403", "POST auth/client/credentials -> 200", "POST auth/logout -> 200"], standIn.LinesSince(mark));
        Assert.NotEqual(credentials, app.Session.ClientCredentials.Id);
    }

    [Fact]
    public async Task PasswordIsResetWithTheMailedCode()
    {
        var app = new TestApp(standIn);
        var email = TestApp.NewEmail();
        await app.SignUp(email);

        await app.Rest.Post<string>("auth/password/reset/request", new PasswordResetDto { Email = email });
        var code = standIn.WaitFor($"MAIL to {email}:")[^5..];
        var confirm = new ConfirmPasswordResetDto { Email = email, Code = code, NewPassword = "Renewed2@", NewPasswordConfirmed = "Renewed2@" };
        await app.Rest.Post<string>("auth/password/reset/confirm", confirm);

        Assert.NotNull(await app.Login(email, "Renewed2@"));
        Assert.Null(await app.Login(email, TestApp.Password));
        Assert.Empty(await app.Rest.Post<string>("auth/password/reset/confirm", confirm).ToList());
        Assert.Equal(["alert: Wrong email or password", "alert: The reset code is wrong or has expired"], app.Interaction.Shown);
    }
}

public class TokenRefreshTests(ShortLivedStandIn standIn) : IClassFixture<ShortLivedStandIn>
{
    [Fact]
    public async Task ExpiredAccessTokenIsRefreshedAndTheCallRepeated()
    {
        var app = new TestApp(standIn);
        var token = await app.SignUp(TestApp.NewEmail());
        await Task.Delay(1200);
        // The client takes the token for live, so the stand-in's 401 is what makes it refresh.
        app.Client.AccessTokenExpiresOn = DateTime.UtcNow.AddHours(1);
        var mark = standIn.Mark();

        Assert.Empty(await app.Rest.Get<List<TodoDto>>("todos"));

        standIn.WaitFor("GET todos -> 200", mark);
        Assert.Equal(["GET todos -> 401", "POST auth/token/refresh -> 200", "GET todos -> 200"], standIn.LinesSince(mark));
        Assert.NotEqual(token.AccessToken, app.Session.Data!.AccessToken);
    }
}
