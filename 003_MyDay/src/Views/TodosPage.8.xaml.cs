using Microsoft.Maui.Controls;
using MyDay.Api.Models;
using MyDay.Api.Services;

namespace MyDay.Views
{
    public partial class TodosPage : ContentPage
    {
    }
}
