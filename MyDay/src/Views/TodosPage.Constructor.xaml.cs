namespace MyDay.Views
{
    public partial class TodosPage : ContentPage
    {
        public TodosViewModel ViewModel { get; private set; }

        public TodosPage()
        {
            ViewModel = TodosViewModel.ViewModel;
            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // as the page is built.
            BindingContext = ViewModel;

            InitializeComponent();

            MessagingCenter.Instance.Subscribe<Todo>(this, "Scroll", todo => ToDoList.ScrollTo(todo, ScrollToPosition.MakeVisible, true));
        }

        private sealed partial class ds
        {
            public ds()
            {
            }
        }
    }
}
