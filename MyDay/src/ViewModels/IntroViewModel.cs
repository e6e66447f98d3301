/*
 * Supplies the pages of the intro screen: the constructor fills IntroPages with three fixed
 * entries, each with an Id, title, description and image file name. Nothing else in the class
 * changes them.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Dispatching;
using MyDay.Models;
using MyDay.ViewModels.Base;

namespace MyDay.ViewModels
{
    public partial class IntroViewModel : ViewModelBase
    {
        [ObservableProperty] private ObservableCollection<IntroModel> introPages;

        public IntroViewModel(IDispatcher dispatcher) : base(dispatcher)
        {
            IntroPages = new ObservableCollection<IntroModel>
            {
                new()
                {
                    // Ids run 1 to 3 in the order the entries are added, which is also their order
                    // in the collection.
                    Id = 1,
                    Title = "Make it Simple",
                    Description = "Effortless task management helps you start you day, lets set out",
                    Image = "simple.png"
                },
                new()
                {
                    Id = 2,
                    Title = "Stay Organised",
                    Description = "Increase productivity by getting organized in just a few taps",
                    Image = "organized.png"
                },
                new()
                {
                    Id = 3,
                    Title = "Turn Time Effective",
                    Description = "Create a daily planner and get a hold of your clock",
                    Image = "time.png"
                }
            };
        }
    }
}
