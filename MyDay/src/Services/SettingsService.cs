/*
 * Persists five start times for the parts of the day in Preferences as culture-formatted TimeSpan
 * strings. Each getter reads the stored string, or a fixed default when unset, parses it with the
 * "g" format and adds it to today's date, so the date part is always today. Each setter keeps only
 * the time of day from the given DateTime. Because the five properties repeat one pattern, any
 * change to the format or the culture must be made in all getters and setters together.
 */
using Microsoft.Maui.Storage;
using MyDay.Services.Contracts;
using System;
using System.Globalization;

namespace MyDay.Services;

public class SettingsService : ISettingsService
{
    /// <summary>
    /// Preference keys, one per period; renaming one orphans the value already saved under the old
    /// key.
    /// </summary>
    const string daytimeMorningBegin = "morningDaytimeBegin_key";
    const string daytimeAfternoonBegin = "afternoonDaytimeBegin_key";
    const string daytimeEveningBegin = "eveningDaytimeBegin_key";
    const string daytimeNightBegin = "nightDaytimeBegin_key";
    const string daytimeMidnightBegin = "midnightDaytimeBegin_key";

    /// <summary>
    /// Defaults used until a value is set; each must parse with the "g" format in the getter.
    /// </summary>
    static readonly string daytimeMorningBeginDefault = "06:00:00";
    static readonly string daytimeAfternoonBeginDefault = "12:00:00";
    static readonly string daytimeEveningBeginDefault = "18:00:00";
    static readonly string daytimeNightBeginDefault = "21:00:00";
    static readonly string daytimeMidnightBeginDefault = "00:00:00";


    public DateTime DaytimeMorningBegin
    {
        get
        {
            var timeStr = Preferences.Get(daytimeMorningBegin, daytimeMorningBeginDefault);

            // For example, the default "06:00:00" parses to six hours and gives today at 06:00.
            return DateTime.Today.Add(TimeSpan.ParseExact(timeStr, "g", CultureInfo.CurrentCulture));
        }
        set
        {
            // For a DateTime at 07:30 on any date, TimeOfDay is 7:30, and "g" formats it as
            // "7:30:00", so the date is discarded.
            var timeStr = value.TimeOfDay.ToString("g", CultureInfo.CurrentCulture);
            Preferences.Set(daytimeMorningBegin, timeStr);
        }
    }
    public DateTime DaytimeAfternoonBegin
    {
        get
        {
            var timeStr = Preferences.Get(daytimeAfternoonBegin, daytimeAfternoonBeginDefault);

            return DateTime.Today.Add(TimeSpan.ParseExact(timeStr, "g", CultureInfo.CurrentCulture));
        }
        set
        {
            var timeStr = value.TimeOfDay.ToString("g", CultureInfo.CurrentCulture);
            Preferences.Set(daytimeAfternoonBegin, timeStr);
        }
    }
    public DateTime DaytimeEveningBegin
    {
        get
        {
            var timeStr = Preferences.Get(daytimeEveningBegin, daytimeEveningBeginDefault);

            return DateTime.Today.Add(TimeSpan.ParseExact(timeStr, "g", CultureInfo.CurrentCulture));
        }
        set
        {
            var timeStr = value.TimeOfDay.ToString("g", CultureInfo.CurrentCulture);
            Preferences.Set(daytimeEveningBegin, timeStr);
        }
    }
    public DateTime DaytimeNightBegin
    {
        get
        {
            var timeStr = Preferences.Get(daytimeNightBegin, daytimeNightBeginDefault);

            return DateTime.Today.Add(TimeSpan.ParseExact(timeStr, "g", CultureInfo.CurrentCulture));
        }
        set
        {
            var timeStr = value.TimeOfDay.ToString("g", CultureInfo.CurrentCulture);
            Preferences.Set(daytimeNightBegin, timeStr);
        }
    }
    public DateTime DaytimeMidnightBegin
    {
        get
        {
            var timeStr = Preferences.Get(daytimeMidnightBegin, daytimeMidnightBeginDefault);

            // The default "00:00:00" gives the very start of today, which is earlier than every
            // other period's start.
            return DateTime.Today.Add(TimeSpan.ParseExact(timeStr, "g", CultureInfo.CurrentCulture));
        }
        set
        {
            var timeStr = value.TimeOfDay.ToString("g", CultureInfo.CurrentCulture);
            Preferences.Set(daytimeMidnightBegin, timeStr);
        }
    }
}
