using System.Reactive.Linq;
using TORLERO.Core.Extensions;
using TORLERO.Core.Helpers;
using TORLERO.Core.Implementation.Extensions;
using MyDay.Models;

namespace MyDay.Views;

public partial class TodosPage
{
    private async void Delete_OnPressed(object sender, EventArgs e)
    {
        if ((sender as Border)?.BindingContext is Step step)
        {
            if (await DisplayAlert("Step", "Are you sure you want to delete this Step permanentaly", "Yes",
                    "Cancel"))
                if (await _stepsRepo.Delete(step) > 0)
                {
                    ViewModel.EditTodo?.Steps.Remove(step);
                    if (ViewModel.AppState is { IsLoggedIn: true } && Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await ViewModel.Manager.CreateOrUpdate(ViewModel.EditTodo!, false).CatchAlert();
                    }
                }
        }
    }
}
