// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
// Maps the toolkit XAML namespace to the namespace of the types MyDay's XAML uses.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
