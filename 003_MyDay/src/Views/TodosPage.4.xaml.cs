namespace MyDay.Views
{
    public partial class TodosPage : ContentPage
    {
        public TodosPage()
        {
            InitializeComponent();
        }

        private sealed partial class ds
        {
            public ds()
            {
            }
        }
    }
}
