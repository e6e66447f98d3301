/*
 * Key names for the stored user name and sort choices; each value matches its constant's name.
 */
namespace MyDay.Constants;

public static class KeyStrings
{
    public const string username_key = "username_key";
    public const string sortby_key = "sortby_key";
    public const string sortdirection_key = "sortdirection_key";
}
