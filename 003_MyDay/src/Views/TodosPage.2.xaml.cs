using System.Reactive.Linq;
using System.Reactive.Subjects;
using MyDay.Core.Controls;
using MyDay.Core.Converters;
using MyDay.Core.Views.Controls;
using MyDay.Core.ViewModels;
using MyDay.Core.Views.Templates;

namespace MyDay.Views;

public partial class TodosPage : ContentPage
{
}
