namespace MyDay;

public partial class TasksPage : ContentPage
{
}
