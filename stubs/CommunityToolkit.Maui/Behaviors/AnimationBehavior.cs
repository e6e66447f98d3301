// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using CommunityToolkit.Maui.Animations;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

// Runs AnimationType on the view it is attached to each time that view is tapped.
public class AnimationBehavior : Behavior<View>
{
    readonly TapGestureRecognizer tap = new();

    public AnimationBehavior() => tap.Tapped += OnTapped;

    public FadeAnimation? AnimationType { get; set; }

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.GestureRecognizers.Add(tap);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        bindable.GestureRecognizers.Remove(tap);
        base.OnDetachingFrom(bindable);
    }

    async void OnTapped(object? sender, TappedEventArgs e)
    {
        if (AnimationType is not null && sender is VisualElement view)
            await AnimationType.Animate(view);
    }
}
