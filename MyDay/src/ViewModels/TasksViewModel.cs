/*
 * Holds a bindable task list, seeded with four fixed entries, and a new-task text; the dispatcher
 * is only passed on to the base view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MyDay.ViewModels.Base;
using System.Collections.ObjectModel;

namespace MyDay.ViewModels
{
    public partial class TasksViewModel : ViewModelBase
    {
        #region Observ Types
        /// <summary>
        /// The toolkit generates public Tasks and NewTask properties from these fields, and those
        /// properties raise change notifications when set.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> tasks;

        [ObservableProperty] 
        private string newTask;

        #endregion Observ Types

        public TasksViewModel(
            Microsoft.Maui.Dispatching.IDispatcher dispatcher
            ) : base(dispatcher)
        {
            Tasks = new ObservableCollection<string>
            {
                "Design Completion",
                "Pick up Mi Order",
                "Prepare iOS for release",
                "Fix DevOps CI/CD pipeline"
            };
        }
    }
}
