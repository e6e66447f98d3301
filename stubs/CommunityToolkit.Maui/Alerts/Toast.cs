// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

// With no platform to draw on, showing a toast writes its text to the console.
public class Toast
{
    readonly string text;

    Toast(string text) => this.text = text;

    // Duration and text size only matter on screen, which there is none of here.
    public static Toast Make(string text, ToastDuration duration, double textSize) => new(text);

    public Task Show(CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        Console.WriteLine(text);
        return Task.CompletedTask;
    }
}
