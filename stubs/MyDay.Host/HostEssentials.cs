// Host stand-in: the Essentials implementations a phone's platform gives, made for this machine.
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace MyDay.Host;

// Preferences kept in preferences.json in the app-data folder, written on every change, so they outlive a restart.
public sealed class HostPreferences : IPreferences
{
    readonly string file;
    readonly Dictionary<string, Dictionary<string, string>> stores;

    public HostPreferences(string folder)
    {
        file = Path.Combine(folder, "preferences.json");
        stores = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) ?? new()
            : new();
    }

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (stores)
            return Store(sharedName).ContainsKey(key);
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (stores)
            if (Store(sharedName).Remove(key))
                Save();
    }

    public void Clear(string? sharedName = null)
    {
        lock (stores)
        {
            Store(sharedName).Clear();
            Save();
        }
    }

    /// <summary>
    /// Any type that Convert can turn into text is kept here, where MAUI throws
    /// NotSupportedException for types other than its few; a DateTime is kept as invariant text to
    /// the second and without its Kind, where MAUI keeps its ToBinary value.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (stores)
        {
            if (value is null)
                Store(sharedName).Remove(key);
            else
                Store(sharedName)[key] = Convert.ToString(value, CultureInfo.InvariantCulture)!;
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (stores)
        {
            if (!Store(sharedName).TryGetValue(key, out var text))
                return defaultValue;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    Dictionary<string, string> Store(string? sharedName)
    {
        sharedName ??= "";
        if (!stores.TryGetValue(sharedName, out var store))
            stores[sharedName] = store = new();
        return store;
    }

    void Save()
    {
        var temp = file + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(stores));
        File.Move(temp, file, overwrite: true);
    }
}

// Online (through the machine's network) until switched off.
public sealed class HostConnectivity : IConnectivity
{
    bool online = true;

    public bool Online
    {
        get => online;
        set
        {
            if (online == value)
                return;
            online = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }

    public IEnumerable<ConnectionProfile> ConnectionProfiles => online ? [ConnectionProfile.Ethernet] : [];

    public NetworkAccess NetworkAccess => online ? NetworkAccess.Internet : NetworkAccess.None;

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}

// The app-data folder for the app's data and cache; the app's packaged files (as MAUI packs Resources/Raw) are
// read from the app's output folder.
public sealed class HostFileSystem(string folder) : IFileSystem
{
    static readonly string PackageFolder = Path.GetDirectoryName(typeof(App).Assembly.Location)!;

    public string AppDataDirectory { get; } = folder;

    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(PackageFolder, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(PackageFolder, filename)));
}

// This machine.
public sealed class HostDeviceInfo : IDeviceInfo
{
    /// <summary>
    /// The processor architecture and the OS description take the place of the model and the
    /// manufacturer, where MAUI gives the device's own.
    /// </summary>
    public string Model => RuntimeInformation.OSArchitecture.ToString();

    public string Manufacturer => RuntimeInformation.OSDescription;

    public string Name => Environment.MachineName;

    public string VersionString => Version.ToString();

    public Version Version => Environment.OSVersion.Version;

    public DevicePlatform Platform => DevicePlatform.Create(OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "macOS" : "Linux");

    public DeviceIdiom Idiom => DeviceIdiom.Desktop;

    public DeviceType DeviceType => DeviceType.Physical;
}

// The app's own assembly: its name and version.
public sealed class HostAppInfo : IAppInfo
{
    static readonly AssemblyName AppAssembly = typeof(App).Assembly.GetName();

    public string PackageName => AppAssembly.Name!;

    public string Name => AppAssembly.Name!;

    public string VersionString => Version.ToString();

    public Version Version => AppAssembly.Version!;

    public string BuildString => Version.Build.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Always Unspecified here, where MAUI gives the system's light or dark theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Unspecified;

    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;

    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI() => Console.WriteLine("Settings: " + Name);
}

// Prints the address it is asked to open (and keeps it in Opened, in order).
public sealed class HostBrowser : IBrowser
{
    public List<Uri> Opened { get; } = new();

    /// <summary>
    /// The options are ignored and no browser opens, yet true comes back, as when MAUI has opened
    /// one.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        lock (Opened)
            Opened.Add(uri);
        Console.WriteLine($"Browser: {uri}");
        return Task.FromResult(true);
    }
}

// Named font sizes (FontSize="Medium", Device.GetNamedSize), which a platform gives MAUI as a dependency service.
#pragma warning disable CS0612 // MAUI marks named sizes obsolete, yet the app and its XAML use them.
public sealed class HostFontNamedSizeService : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Header => 20,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        _ => 14,
    };
}
#pragma warning restore CS0612
