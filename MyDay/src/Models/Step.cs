/*
 * Defines a row of the Steps SQLite table, and the toolkit generates a change-notifying public
 * property for each private field.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SQLite;

namespace MyDay.Models
{
    [Table("Steps")]
    public partial class Step : ObservableObject, IModel
    {
        [ObservableProperty]
        [property: AutoIncrement, PrimaryKey]
        private int id;

        [ObservableProperty]
        private Guid stepId;

        [ObservableProperty]
        private Guid todoId;

        [ObservableProperty]
        [property: NotNull]
        private string? title;

        [ObservableProperty]
        private bool isCompleted;

        [ObservableProperty]
        [property: NotNull]
        private int taskId;

        [ObservableProperty]
        private bool isDeleted;
    }
}
