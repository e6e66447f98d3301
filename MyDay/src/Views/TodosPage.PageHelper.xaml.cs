namespace MyDay.Views;

public partial class TodosPage : ContentPage
{
    #region nested types.

    #region classes.

    private sealed partial class PageHelper
    {
    }
    #endregion classes.
    #endregion nested types.
}
