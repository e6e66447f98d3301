/*
 * Enums listing the image and icon choices for an action button; each starts with None.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Text;


namespace MyDay.Controls;

public enum ActionButtonImage
{
    None, Profile, Lock, Notification
}

public enum ActionButtonIcon
{
    None, Angle, Forward
}
