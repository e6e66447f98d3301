namespace MyDay.Models;

/// <summary>
/// Sorts TodoPageLists
/// </summary>
public enum SortByEnum
{
    /// <summary>
    /// Date is member zero, so an unset sort is by Date.
    /// </summary>
    Date, Title
}
