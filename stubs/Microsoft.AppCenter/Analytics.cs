// Stand-in for the Microsoft.AppCenter packages (App Center is a retired service, not served here): only the members
// MyDay calls. It reports itself disabled and with network requests not allowed, and Track* calls send nothing.
namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
    public static void TrackEvent(string name, IDictionary<string, string> properties)
    {
        // The service is retired: there is nowhere to send the event.
    }
}
