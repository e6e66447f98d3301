/*
 * Declares a multi-line text editor control that inherits all its behavior from Editor, adding
 * nothing of its own.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;

namespace MyDay.Controls
{
    public class CustomEditor() : Editor { }
}
