/*
 * Defines the two display themes, Light and Dark, for the bottom sheet controls.
 */
using Font = Microsoft.Maui.Font;

namespace MyDay.Controls.BottomSheet;

public enum DisplayTheme { Light, Dark }
