namespace MyDay.Models;

/// <summary>
/// Sorts TodoPageLists
/// </summary>
public enum SortDirection
{
    /// <summary>
    /// ACS is member zero and so the default; DESC is one.
    /// </summary>
    ACS, DESC
}
