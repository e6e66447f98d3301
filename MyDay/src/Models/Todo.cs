using Api.DTO;
using CommunityToolkit.Mvvm.ComponentModel;
using SQLite;
using System.Collections.ObjectModel;

namespace MyDay.Models
{
    [Table("Todos")]
    public partial class Todo : ObservableObject, IModel
    {
        [ObservableProperty]
        [property: AutoIncrement, PrimaryKey]
        private int id;

        [ObservableProperty]
        private Guid todoId;

        [ObservableProperty]
        [property: NotNull]
        private string? title;

        /// <summary>
        /// Completion decides which date a view shows, so changing it re-notifies both visibility
        /// properties.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsCreatedDateVisible))]
        [NotifyPropertyChangedFor(nameof(IsCompletedDateVisible))]
        private bool isCompleted;

        [ObservableProperty]
        private bool isImportant;

        [ObservableProperty]
        private string? notes;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsCreatedDateVisible))]
        private DateTime? createdAt;

        [ObservableProperty]
        private DateTime? updatedAt;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsCompletedDateVisible))]
        private DateTime? completedAt;

        [ObservableProperty]
        [property: Ignore]
        private ObservableCollection<Step> steps = new ObservableCollection<Step>();

        [ObservableProperty]
        private bool isTaskOfflineCreated;

        [ObservableProperty]
        private bool isDeleted;

        [Ignore]
        public bool IsCreatedDateVisible => !IsCompleted && CreatedAt.HasValue;

        /// <summary>
        /// MinValue is treated like a missing date, so a default-filled completion date stays
        /// hidden.
        /// </summary>
        [Ignore]
        public bool IsCompletedDateVisible => IsCompleted && CompletedAt.HasValue && CompletedAt != DateTime.MinValue;

        [Ignore]
        public string? StepsProgress
        {
            get
            {
                int totalSteps = Steps.Count;
                int completedSteps = Steps.Where(x => x.IsCompleted).Count();
                string totalStepsFormatted = totalSteps > 1 ? "steps" : "step";

                if (IsImportant && totalSteps >= 1)
                {
                    return $"\uF005  •  {completedSteps} of {totalSteps} {totalStepsFormatted}";
                }
                else if (IsImportant && completedSteps < 1)
                {
                    return "\uF005";
                }

                return $"{completedSteps} of {totalSteps}";
            }
        }

        [Ignore]
        public bool IsStepsProgressVisible
        {
            // True in exactly the cases where StepsProgress returns more than "0 of 0".
            get => Steps.Count > 0 || IsImportant;
        }

        public TodoDto ToDTO()
        {
            return new TodoDto
            {
                Id = TodoId,
                Title = Title,
                Notes = Notes,
                IsCompleted = IsCompleted,
                IsImportant = IsImportant,
                CreatedAt = CreatedAt,
                UpdatedAt = UpdatedAt,
                CompletedAt = CompletedAt,
                Subtodos = Steps.Select(step => new SubtodoDto
                {
                    Id = step.StepId,
                    Title = step.Title,
                    IsCompleted = step.IsCompleted
                })
            };
        }

        public static Todo FromDTO(TodoDto dto)
        {
            return new Todo
            {
                TodoId = dto.Id,
                Title = dto.Title,
                Notes = dto.Notes,
                IsCompleted = dto.IsCompleted,
                IsImportant = dto.IsImportant,
                CreatedAt = dto.CreatedAt,
                UpdatedAt = dto.UpdatedAt,
                CompletedAt = dto.CompletedAt,
                Steps = new ObservableCollection<Step>(dto.Subtodos.Select(subtodo => new Step
                {
                    StepId = subtodo.Id,
                    TodoId = dto.Id, // Ensure TodoId is set
                    Title = subtodo.Title,
                    IsCompleted = subtodo.IsCompleted
                }))
            };
        }
    }
}
