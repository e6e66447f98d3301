using Microsoft.Maui.Controls;
using System.Reactive.Linq;
using TORLERO.Core.Extensions;

namespace MyDay.Views;

public partial class TodosDetailPage : ContentPage
{
    /// <summary>
    /// Resolved once from the app's service container when the page is constructed; every step save
    /// and delete on this page goes through it.
    /// </summary>
    private readonly IRepository<Step> _stepsRepo = CoreApp.Instance.GetService<IRepository<Step>>();

    /// <summary>
    /// The TodosViewModel of the TodosPage that opened this page; EditTodo is the todo shown.
    /// </summary>
    public TodosViewModel ViewModel { get; private set; }

    private void ShowStepInput_Tapped(object sender, TappedEventArgs e)
    {
        ViewModel.IsNewStepVisible = !ViewModel.IsNewStepVisible;
    }

    private void ShowNotesInput_Tapped(object sender, TappedEventArgs e)
    {
        ViewModel.IsNotesVisible = !ViewModel.IsNotesVisible;
    }

    private async void CheckStep_Tapped(object sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is Step step)
        {
            step.IsCompleted = !step.IsCompleted;
            // Put back in place so that the row is drawn anew with the template for its state.
            ViewModel.EditTodo.Steps[ViewModel.EditTodo.Steps.IndexOf(step)] = step;
            await _stepsRepo.Update(step);
            await ViewModel.UpdateTodo();
        }
    }

    /// <summary>
    /// Completing and uncompleting share one handler that toggles, so either tap flips IsCompleted
    /// whatever its current value.
    /// </summary>
    private void CompleteStep_Tapped(object sender, TappedEventArgs e) => CheckStep_Tapped(sender, e);

    private void UncompleteStep_Tapped(object sender, TappedEventArgs e) => CheckStep_Tapped(sender, e);

    private void DeleteStep_Tapped(object sender, TappedEventArgs e) => Delete_OnPressed(sender, e);

    private async void Delete_OnPressed(object sender, EventArgs e)
    {
        // Only a Border sender is accepted; DeleteStep_Tapped and RemoveStepBtn_Tapped forward
        // their own sender, so a tap from any other element type does nothing.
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

    private void RemoveStepBtn_Tapped(object sender, TappedEventArgs e) => Delete_OnPressed(sender, e);
}
