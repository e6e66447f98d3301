using Microsoft.Maui.Controls;

namespace MyDay.Views;

public partial class TodosDetailPage : ContentPage
{}
