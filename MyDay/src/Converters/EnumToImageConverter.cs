namespace MyDay.Converters;
/// <summary>
/// An ActionButtonImage to its image file ("profile.png"); None gives no image.
/// </summary>
public class EnumToImageConverter : EnumToIconConverter
{
}
