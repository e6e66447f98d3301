// Stand-in for the Microsoft.AppCenter packages (App Center is a retired service, not served here): only the members
// MyDay calls. It reports itself disabled and with network requests not allowed, and Track* calls send nothing.
namespace Microsoft.AppCenter.Crashes;

public static class Crashes
{
    public static Task<bool> IsEnabledAsync() => Task.FromResult(false);

    public static void TrackError(Exception exception, IDictionary<string, string> properties)
    {
        // The service is retired: there is nowhere to send the error.
    }
}
