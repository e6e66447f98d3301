namespace MyDay.Constants;

public static class ConstantStrings
{
    #region license
     public const string SFLicenseKey = "YOUR_SYNCFUSION_LICENSE_KEY";
     #endregion
     public const string DatabaseFilename = "MyDay.db3";
 
     /// <summary>
     /// Combined with bitwise OR; read/write plus create means a missing database file is made on
     /// first open.
     /// </summary>
     public const SQLite.SQLiteOpenFlags Flags =
         // open the database in read/write mode
         SQLite.SQLiteOpenFlags.ReadWrite |
         // create the database if it doesn't exist
         SQLite.SQLiteOpenFlags.Create |
         // serialize access to the connection
         SQLite.SQLiteOpenFlags.FullMutex |
         // enable multi-threaded database access
         SQLite.SQLiteOpenFlags.SharedCache;
 
     /// <summary>
     /// Recomputed on each access, e.g. AppDataDirectory combined with MyDay.db3.
     /// </summary>
     public static string DatabasePath =>
         Path.Combine(FileSystem.AppDataDirectory, DatabaseFilename);

     public const string CheckSoundFile = "Check.mp3";
     public const string PrivacyLink = "https://tasks.example/privacy.html";
    public const string TermsUseLink = "https://tasks.example/termsofuse.html";

    /// <summary>
    /// Image file names, one per part of the day.
    /// </summary>
    public const string MorningIcon = "morning.png";
    public const string NoonIcon = "noon.png";
    public const string EveningIcon = "evening.png";
    public const string NightIcon = "night.png";
}
