/*
 * One calendar day and a current-date flag, as change-notifying properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MyDay.Models;
public partial class CalendarModel : ObservableObject
{
    [ObservableProperty]
    DateTime date;
    [ObservableProperty]
    bool isCurrentDate;
}
