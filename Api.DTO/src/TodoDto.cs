namespace Api.DTO;

public class TodoDto
{
    public Guid Id { get; set; }
    public string? Title { get; set; }
    public string? Notes { get; set; }
    public string? Description { get; set; }
    public bool IsCompleted { get; set; }
    /// <summary>
    /// Each new instance stamps both times with the current UTC time, while CompletedAt starts at
    /// DateTime.MinValue.
    /// </summary>
    public DateTime? CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? UpdatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? CompletedAt { get; set; } = DateTime.MinValue;
    public bool IsImportant { get; set; }
    public IEnumerable<SubtodoDto>? Subtodos { get; set; } = Enumerable.Empty<SubtodoDto>();
}
