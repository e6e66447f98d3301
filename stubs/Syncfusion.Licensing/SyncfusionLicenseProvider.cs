// Stand-in for the Syncfusion.Licensing package (not served here). It accepts the app's RegisterLicense call and
// licenses NOTHING: no key is checked, kept or treated as valid, so no licence check can be passed through it.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    public static void RegisterLicense(string licenseKey)
    {
        // Deliberately no effect: this stand-in grants no licence for any key.
    }
}
