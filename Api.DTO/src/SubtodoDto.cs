/*
 * Data shape for a subtodo: identifier, title and completion flag.
 */
namespace Api.DTO;

/// <summary>
/// Record equality compares all three properties by value.
/// </summary>
public record SubtodoDto
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public bool IsCompleted { get; set; }
}
