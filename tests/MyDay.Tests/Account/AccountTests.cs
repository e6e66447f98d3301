using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Microsoft.Maui.Controls.Xaml.Diagnostics;
using Microsoft.Maui.Storage;
using MyDay.Host;
using MyDay.Models;
using MyDay.Tests.Api;
using MyDay.Tests.App;
using MyDay.ViewModels;
using MyDay.Views;
using TORLERO.Core.Contracts;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.Extensions;
using TORLERO.Core.Rest;
using TORLERO.Core.Startup;

namespace MyDay.Tests.Account;

/// <summary>Jobs 2 to 7: the welcome page and its account sheets, against the API stand-in.</summary>
[Collection(nameof(StandIn))]
public class AccountTests(StandIn api)
{
    /// <summary>
    /// Has an uppercase letter, a digit and a symbol. The refused sign-up test sends this same
    /// password in lowercase and expects the uppercase-letter error.
    /// </summary>
    private const string Password = "Secret1!";

    /// <summary>
    /// CoreApp.Instance is rebuilt by each App, so this reads the state of the app that the current
    /// test started.
    /// </summary>
    private static bool LoggedIn => CoreApp.Instance.GetService<IAppState>().IsLoggedIn;

    /// <summary>
    /// Casts the shown page, so it throws if anything but the welcome page is on top; call it right
    /// after start.
    /// </summary>
    private static WelcomeViewModel Welcome(MyDayHost host) => ((WelcomePage)host.ShownPage).ViewModel;

    private static async Task<string> NewAccount()
    {
        var email = AppDriver.NewEmail();
        await CoreApp.Instance.GetService<ErrorHandledRestClient>()
            .SignupAndLogin(new SignupDto { Name = "Ann Lee", Email = email, Password = Password, ConfirmPassword = Password });
        return email;
    }

    /// <summary>
    /// Keeps the log lines after the mark that contain the path. For example, "auth/" matches a
    /// request to any auth endpoint, so an empty result means none was sent.
    /// </summary>
    private List<string> Calls(int mark, string path) => api.LinesSince(mark).Where(l => l.Contains(path)).ToList();

    [Fact]
    public async Task Welcome_shows_three_intro_pages_an_indicator_and_the_logo_animation()
    {
        using var host = api.StartApp();
        // Only exceptions raised after this count is taken make the final assertion fail.
        var errors = host.Dispatcher.UnhandledExceptions.Count;
        var carousel = await host.Find<CarouselView>();
        var indicator = await host.Find<IndicatorView>();

        // Builds each intro item from the carousel's own ItemTemplate on the main thread and
        // describes it as its image file followed by its visible texts, joined by " | ". That
        // gives strings like the expected first page.
        var pages = await host.RunAsync(() => carousel.ItemsSource.Cast<IntroModel>().Select(item =>
        {
            var view = (View)carousel.ItemTemplate.CreateContent();
            view.BindingContext = item;
            var image = (FileImageSource)MyDayHost.VisibleTree(view).OfType<Image>().Single().Source;
            return string.Join(" | ", MyDayHost.Texts(view).Prepend(image.File));
        }).ToList());
        // The logo animation is judged by where it ends: carousel faded to 0, indicator at 1. Each
        // wait throws after the default 10 seconds.
        await host.WaitUntilAsync(() => carousel.Opacity == 0);
        await host.WaitUntilAsync(() => indicator.Opacity == 1);

        Assert.Equal(3, pages.Count);
        Assert.Equal("time.png | Turn Time Effective | Create a daily planner and get a hold of your clock", pages[0]);
        var dot = Assert.IsType<Border>(await host.RunAsync(() => indicator.IndicatorTemplate.CreateContent()));
        Assert.Equal(Color.FromArgb("#00AEAE"), Assert.IsType<SolidColorBrush>(dot.Stroke).Color);
        Assert.Equal(errors, host.Dispatcher.UnhandledExceptions.Count);
    }

    [Fact]
    public async Task Every_sheet_builds_and_binds_to_the_welcome_view_model()
    {
        using var host = api.StartApp();
        var page = (WelcomePage)host.ShownPage;
        var unresolved = new List<string>();
        // Collects only the failures whose message says something was "not found", formatted with
        // their arguments. Any other binding failure is ignored.
        EventHandler<BindingBaseErrorEventArgs> failed = (_, e) =>
        {
            if (e.Message.Contains("not found")) unresolved.Add(string.Format(e.Message, e.MessageArgs));
        };
        // The switch is set before subscribing and cleared in finally, together with the handler,
        // so neither outlasts this test.
        AppContext.SetSwitch("Microsoft.Maui.RuntimeFeature.EnableDiagnostics", true);
        BindingDiagnostics.BindingFailed += failed;
        try
        {
            var titles = await host.RunAsync(() => new[] { "Signup", "Login", "ForgotPassword", "CodeVerification", "NewPassword" }
                .Select(sheet =>
                {
                    // Each sheet's template is looked up by its name plus "BottomSheetTemplate",
                    // so a renamed resource key throws here. The first visible text of the built
                    // view is the sheet's title.
                    var view = (View)((DataTemplate)page.Resources[sheet + "BottomSheetTemplate"]).CreateContent();
                    view.BindingContext = page.ViewModel;
                    return MyDayHost.Texts(view)[0];
                }).ToList());

            Assert.Equal(["Signup", "Sign In", "Forgot Password?", "Verification", "Password"], titles);
            Assert.Empty(unresolved);
        }
        finally
        {
            BindingDiagnostics.BindingFailed -= failed;
            AppContext.SetSwitch("Microsoft.Maui.RuntimeFeature.EnableDiagnostics", false);
        }
    }

    [Fact]
    public async Task Sign_up_makes_the_account_stores_the_session_and_shows_the_todos()
    {
        using var host = api.StartApp();
        var email = AppDriver.NewEmail();
        var mark = api.Mark();

        await host.SignUp("Ann Lee", email, Password);
        await host.WaitUntilAsync(() => host.ShownPage is TodosPage);

        Assert.True(LoggedIn);
        Assert.Equal(email, CoreApp.Instance.GetService<ISessionService>().Data!.UserInfo.Email);
        // Preferences here are the host's, stored in this start's app-data folder, so the value
        // comes from this sign-up.
        Assert.Equal("Ann Lee", Preferences.Get("username_key", ""));
        Assert.Single(Calls(mark, "POST auth/signup -> 200"));
    }

    [Fact]
    public async Task Sign_in_stores_the_session_syncs_and_shows_the_todos()
    {
        using var host = api.StartApp();
        var login = Welcome(host).LoginVM;
        var email = await NewAccount();
        var synced = false;
        // The test object is the subscriber. The host clears MessagingCenter subscribers at the
        // next start, so this handler does not reach later apps.
        MessagingCenter.Instance.Subscribe<LoginViewModel>(this, "SyncAndCache", _ => synced = true);

        await host.SignIn(email, Password);
        await host.WaitUntilAsync(() => host.ShownPage is TodosPage);

        Assert.True(LoggedIn);
        Assert.Equal(email, CoreApp.Instance.GetService<ISessionService>().Data!.UserInfo.Email);
        Assert.True(synced);
        // After a successful sign-in the form is emptied; the refused sign-in test checks that the
        // fields are kept instead.
        Assert.Equal((string.Empty, string.Empty), (login.Email, login.Password));
    }

    [Fact]
    public async Task Password_recovery_sets_a_new_password_with_the_mailed_code()
    {
        using var host = api.StartApp();
        var email = await NewAccount();
        var mark = api.Mark();
        // Console output is captured because the success message is checked there, not in an
        // alert. The writer is synchronized since it may be written from other threads, and the
        // original output is restored in finally even when a step fails.
        var console = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(TextWriter.Synchronized(console));
        try
        {
            await host.Tap("Sign In");
            await host.Tap("Password Lost?");
            await host.Type(email);
            await host.TapContinue();
            var code = api.WaitFor($"MAIL to {email}:", mark)[^5..];
            await host.Find<Label>(l => l.Text == "Enter OTP");
            await host.Type(code);
            // The code's field takes the style its numeric check gives a valid code.
            var codeField = await host.Find<Syncfusion.Maui.Core.SfTextInputLayout>(l => l.Content is Entry e && e.Text == code);
            var codeCheck = codeField.Behaviors.OfType<CommunityToolkit.Maui.Behaviors.NumericValidationBehavior>().Single();
            Assert.NotNull(codeCheck.ValidStyle);
            Assert.Same(codeCheck.ValidStyle, codeField.Style);
            await host.TapContinue();
            await host.Find<Label>(l => l.Text == "Create New Password");
            await host.Type("Renewed2@", "Renewed2@");
            await host.TapContinue();
            // The recovery flow ends back on the sign-in sheet.
            await host.Find<Label>(l => l.Text == "Password Lost?");
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("Password change successfully", console.ToString());

        // Signing in with the old password must now fail with one alert before the new password is
        // tried.
        await host.Type(email, Password);
        await host.TapContinue();
        await host.WaitUntilAsync(() => host.Alerts.Count == 1);
        await host.SignIn(email, "Renewed2@");
        await host.WaitUntilAsync(() => host.ShownPage is TodosPage);

        Assert.Equal("Wrong email or password", host.Alerts[0].Message);
        Assert.Single(Calls(mark, "POST auth/password/reset/confirm -> 200"));
    }

    [Fact]
    public async Task Later_shows_the_todos_logged_out()
    {
        using var host = api.StartApp();

        await host.Tap("Later");
        await host.WaitUntilAsync(() => host.ShownPage is TodosPage);

        Assert.False(LoggedIn);
    }

    [Fact]
    public async Task Terms_and_privacy_open_in_the_browser()
    {
        using var host = api.StartApp();

        await host.Tap("Terms of Use");
        await host.Tap("Privacy Policy");
        await host.WaitUntilAsync(() => host.Browser.Opened.Count == 2);

        // Order matches the order of the taps.
        Assert.Equal(["https://planner-site.example/termsofuse.html", "https://planner-site.example/privacy.html"],
            host.Browser.Opened.Select(u => u.ToString()));
    }

    [Fact]
    public async Task Invalid_fields_are_flagged_and_nothing_is_sent()
    {
        using var host = api.StartApp();
        var welcome = Welcome(host);
        var mark = api.Mark();

        await host.Tap("Continue with Email");
        await host.Type("ann.example.com");
        // An email without "@" keeps the user on the first sign-up tab.
        await host.TapContinue();
        Assert.True(welcome.SignupVM.IsEmailError);
        Assert.True(welcome.IsSignupFirstTabVisible);

        await host.Type(AppDriver.NewEmail());
        await host.TapContinue();
        // An empty name and a short password are both flagged on the second tab.
        await host.Type("", "Abc1!");
        await host.TapContinue();
        Assert.True(welcome.SignupVM.IsNameError);
        Assert.True(welcome.SignupVM.IsPasswordError);

        await host.TapAsync(await host.Find<ImageButton>());
        await host.TapAsync(await host.Find<ImageButton>());
        await host.Tap("Sign In");
        await host.Tap("Password Lost?");
        await host.TapContinue();
        Assert.True(welcome.RecoveryVM.IsEmailError);

        // No request to any auth endpoint is allowed after the mark, for all three forms.
        Assert.Empty(Calls(mark, "auth/"));
    }

    [Fact]
    public async Task Refused_sign_up_and_sign_in_leave_the_user_logged_out()
    {
        using var host = api.StartApp();
        var login = Welcome(host).LoginVM;
        var email = await NewAccount();

        await host.SignUp("Ann Lee", AppDriver.NewEmail(), "secret1!");
        await host.WaitUntilAsync(() => host.Alerts.Count == 1);
        await host.SignIn(email, "Wrong1!x");
        await host.WaitUntilAsync(() => host.Alerts.Count == 2);

        Assert.StartsWith("Password must contain an uppercase letter", host.Alerts[0].Message);
        Assert.Equal("Wrong email or password", host.Alerts[1].Message);
        Assert.False(LoggedIn);
        Assert.IsType<WelcomePage>(host.ShownPage);
        // Unlike a successful sign-in, a refused one leaves the typed email and password in the
        // form.
        Assert.Equal((email, "Wrong1!x"), (login.Email, login.Password));
    }

    [Fact]
    public async Task Offline_sign_up_sign_in_and_recovery_send_nothing_and_ask_for_the_internet()
    {
        using var host = api.StartApp();
        // The account is made while still online, since NewAccount sends a request itself.
        var email = await NewAccount();
        var mark = api.Mark();
        host.Online = false;

        await host.SignUp("Ann Lee", email, Password);
        await host.WaitUntilAsync(() => host.Alerts.Count == 1);
        await host.SignIn(email, Password);
        await host.WaitUntilAsync(() => host.Alerts.Count == 2);
        await host.Tap("Sign In");
        await host.Tap("Password Lost?");
        await host.Type(email);
        await host.TapContinue();
        await host.WaitUntilAsync(() => host.Alerts.Count == 3);

        Assert.Equal(["Sign Up", "Login", "Password Reset"], host.Alerts.Select(a => a.Title));
        Assert.All(host.Alerts, a => Assert.Contains("offline", a.Message!, StringComparison.OrdinalIgnoreCase));
        // LinesSince with no path filter, so not a single request of any kind may be sent while
        // offline.
        Assert.Empty(api.LinesSince(mark));
        Assert.False(LoggedIn);
    }

    [Fact]
    public async Task A_signed_in_user_changes_the_password()
    {
        using var host = api.StartApp();
        var recovery = Welcome(host).RecoveryVM;
        var email = AppDriver.NewEmail();
        await host.SignUp("Ann Lee", email, Password);
        await host.WaitUntilAsync(() => host.ShownPage is TodosPage);
        var mark = api.Mark();

        // Calls the view model directly on the main thread. ToTask turns its observable into the
        // task that RunAsync waits for, so the change is complete before the login below.
        await host.RunAsync(() =>
        {
            recovery.Email = email;
            recovery.NewPassword = recovery.NewPasswordConfirmed = "Changed3#";
            return recovery.SubmitPasswordChange().ToTask();
        });
        var rest = CoreApp.Instance.GetService<ErrorHandledRestClient>();

        // Logging in with the new password through the REST client proves the server accepted the
        // change.
        Assert.Equal(email, (await rest.Login(new LoginDto { Email = email, Password = "Changed3#" })).User.Email);
        Assert.Single(Calls(mark, "POST auth/password/change/confirm -> 200"));
    }
}
