using MyDay.CustomControls;
using MyDay.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace MyDay.Views;

public partial class TodosPage : ContentPage
{
    public TodosPage()
    {
        
    }

}
