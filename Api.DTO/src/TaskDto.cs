/*
 * Task record that inherits the audit and soft-delete fields of BaseDto and adds content, flags,
 * dates and a priority.
 */
using Database.Enums;

namespace Api.DTO;

public record TaskDto : BaseDto
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string Title { get; set; }
    public string Notes { get; set; }
    public string Description { get; set; }
    public bool IsCompleted { get; set; }
    public bool IsImportant { get; set; }
    /// <summary>
    /// Both dates are non-nullable, so an unset value reads as DateTime.MinValue.
    /// </summary>
    public DateTime RemindMeAt { get; set; }
    public DateTime DueDate { get; set; }
    public TaskPriority Priority { get; set; }
}
