/*
 * Message name constants, so the sending and receiving code use the same text.
 */
namespace MyDay.Constants;

public static class MessageStrings
{
    public const string SYNC_AND_CACHE = "SyncAndCache";
    public const string ACCOUNTS_DELETED = "Accounts Delete";
}
