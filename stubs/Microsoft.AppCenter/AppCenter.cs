// Stand-in for the Microsoft.AppCenter packages (App Center is a retired service, not served here): only the members
// MyDay calls. It reports itself disabled and with network requests not allowed, and Track* calls send nothing.
namespace Microsoft.AppCenter;

public static class AppCenter
{
    public static bool IsNetworkRequestsAllowed => false;

    public static Task<bool> IsEnabledAsync() => Task.FromResult(false);
}
