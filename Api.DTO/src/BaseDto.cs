/*
 * Shared audit fields: a soft-delete flag, the creating and updating user ids, and their
 * timestamps.
 */
namespace Api.DTO;

public record BaseDto : IBaseDto
{
    public bool IsDeleted { get; set; }
    public Guid CreatedBy { get; set; }
    public Guid UpdatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
}
