// Host stand-in: starts MyDay headless with its app data in MYDAY_APPDATA (default: MyDay under the user's local
// app data) and prints the page it shows with the texts on it.
using MyDay.Host;

var appData = Environment.GetEnvironmentVariable("MYDAY_APPDATA");
if (string.IsNullOrEmpty(appData))
    appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MyDay");

using var host = MyDayHost.Start(appData);
Console.Write(host.Describe(host.ShownPage));
