/*
 * Copies MAUI's DeviceInfo details into a ClientInfoDto, and uses Preferences to record whether
 * the app has already been launched today.
 */
namespace MyDay.Helpers
{
    public static class DeviceHelper
    {
        public const string appLatestLaunchDate_key = "appLatestLaunchDate_key";
        public static Api.DTO.Requests.ClientInfoDto GetDeviceInfo()
        {
            return new Api.DTO.Requests.ClientInfoDto()
            {
                DeviceManufacturer = Microsoft.Maui.Devices.DeviceInfo.Current.Manufacturer,
                DeviceModel = Microsoft.Maui.Devices.DeviceInfo.Current.Model,
                DeviceName = Microsoft.Maui.Devices.DeviceInfo.Current.Name,
                PlatformOS = Microsoft.Maui.Devices.DeviceInfo.Current.Platform.ToString(),
                PlatformVersion = Microsoft.Maui.Devices.DeviceInfo.Current.VersionString
            };
        }

        /// <summary>
        /// Compares today's short date string with the one stored under appLatestLaunchDate_key. If
        /// they match, the stored value is re-parsed and compared again, which normally gives
        /// false, and nothing is written. If the key is empty or holds another day, for example
        /// yesterday's date, today's date is stored and true is returned.
        /// </summary>
        public static bool IsFirstLaunchOfTheDay()
        {
            bool launchFirstTime = true;
            try
            {
                var appLatestLaunchDate = Microsoft.Maui.Storage.Preferences.Get(appLatestLaunchDate_key, string.Empty);
                if (!string.IsNullOrEmpty(appLatestLaunchDate))
                {
                    if (DateTime.Today.ToShortDateString() == appLatestLaunchDate)
                    {
                        DateTime.TryParse(appLatestLaunchDate, out var date);
                        launchFirstTime = date.ToShortDateString() != DateTime.Today.ToShortDateString();
                        return launchFirstTime;
                    }
                }
                Microsoft.Maui.Storage.Preferences.Set(appLatestLaunchDate_key, DateTime.Today.ToShortDateString());
            }
            catch(Exception ex)
            {
                // A failure reading or writing Preferences is reported, and the method still
                // returns true.
                ex.TrackError();
            }
            return launchFirstTime;
        }
    }
}
