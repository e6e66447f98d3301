/*
 * Extension methods that report exceptions and named events to App Center, tagging each report
 * with the caller's member name, file path and line number, which the compiler fills in through
 * the caller-info attributes. Both check App Center's enabled and network flags first and skip
 * reporting when any flag is off. Both catch their own failures, so those failures are not thrown
 * back to the caller.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace MyDay.Helpers
{
    public static class GlobalMethods
    {
        /// <summary>
        /// As async void it can't be awaited, so the report may go out after the caller has moved
        /// on. App Center, Crashes and network requests must all be enabled. The stack trace is
        /// joined onto the Message entry.
        /// </summary>
        public static async void TrackError(this Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "", [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                var isAnalyticsEnabled = await AppCenter.IsEnabledAsync();
                var isCrashesEnabled = await Crashes.IsEnabledAsync();
                var isNetworkConnected = AppCenter.IsNetworkRequestsAllowed;
                if (isAnalyticsEnabled && isCrashesEnabled && isNetworkConnected)
                {
                    Dictionary<string, string> dict = new()
                    {
                        { "Message", exception.Message + " \n  " + exception.StackTrace },
                        { "Member Name", memberName },
                        { "Source File Path", sourceFilePath },
                        { "Source Line Number", sourceLineNumber.ToString()}
                    };
                    Crashes.TrackError(exception, dict);
                }
            }
            catch (Exception ex)
            {
                // A failure here is only written to the console, not reported to App Center.
                Console.WriteLine(ex.Message);
            }
        }

        public static async void TrackEvent(this string name, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "", [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                var isAnalyticsEnabled = await AppCenter.IsEnabledAsync();
                var isNetworkConnected = AppCenter.IsNetworkRequestsAllowed;
                if (isAnalyticsEnabled && isNetworkConnected)
                {
                    Dictionary<string, string> dict = new()
                    {
                        { "Member Name", memberName },
                        { "Source File Path", sourceFilePath },
                        { "Source Line Number", sourceLineNumber.ToString()}
                    };
                    Analytics.TrackEvent(name, dict);
                }
            }
            catch (Exception ex)
            {
                // A failure while tracking the event is reported as an error carrying the original
                // caller's details, not this method's.
                ex.TrackError(memberName, sourceFilePath, sourceLineNumber);
            }
        }
    }
}
