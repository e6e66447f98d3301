/*
 * Plain data for one intro item; its text fields may be null.
 */
namespace MyDay.Models;

public class IntroModel
{
    public int Id { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? Image { get; set; }
}
