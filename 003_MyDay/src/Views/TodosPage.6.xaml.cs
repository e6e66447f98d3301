using Microsoft.Maui.Controls;

namespace MyDay.Views;

public partial class TodosPage : ContentPage
{
}
