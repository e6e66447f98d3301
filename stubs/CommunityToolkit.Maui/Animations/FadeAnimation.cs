// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Animations;

// Fades a view to Opacity and back to the opacity it had.
public class FadeAnimation
{
    const uint StepLength = 150;

    public double Opacity { get; set; }

    internal async Task Animate(VisualElement view)
    {
        // Without a handler the view is on no screen and MAUI has no animation manager for it; a fade there and
        // back would end where it began, so there is nothing to do.
        if (view.Handler is null)
            return;

        var original = view.Opacity;
        await view.FadeToAsync(Opacity, StepLength);
        await view.FadeToAsync(original, StepLength);
    }
}
