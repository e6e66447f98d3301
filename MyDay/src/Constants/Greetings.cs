/*
 * Fixed greeting texts, one for each part of the day, shared as constants.
 */
namespace MyDay.Constants;

public static class Greetings
{
    public const string DAYTIME_INITIAL_NIGHT = "Hi";
    public const string DAYTIME_MORNING = "Good Morning";
    public const string DAYTIME_AFTERNOON = "Good Afternoon";
    public const string DAYTIME_EVENING = "Good Evening";
    public const string DAYTIME_SLEEP = "Sleep Well"; 
}
