/*
 * Holds one process-wide database path that any code can read or replace; it starts as null.
 */
using System.Runtime.CompilerServices;

namespace MyDay.Helpers
{
    public static class ApplicationSetting
    {
        private static string? _dbPath;
        public static string? DBPath
        {
            get => _dbPath;
            set => _dbPath = value;
        }
    }
}
