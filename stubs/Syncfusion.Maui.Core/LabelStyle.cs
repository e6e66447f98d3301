// Stand-in for the Syncfusion.Maui.Core package (not served here): only the members MyDay calls.
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core;

// The look of the hint and error labels of an SfTextInputLayout.
public class LabelStyle
{
    public Color? TextColor { get; set; }
}
