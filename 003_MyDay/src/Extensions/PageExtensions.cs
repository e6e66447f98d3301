using Google.Android.Material.BottomSheet;

using Microsoft.Maui.Platform;

namespace MyDay.Extensions
{
    public static class PageExtensions
    {
        /// <summary>
        /// Holds only the last shown sheet, so a second show replaces the reference that hiding
        /// dismisses.
        /// </summary>
        static BottomSheetDialog bottomSheetDialog;
        public static void ShowBottomSheet(this Page page, IView bottomSheetContent, bool dismiss)
        {
            var activityWindow = Platform.CurrentActivity?.Window;
            var view = activityWindow?.DecorView.FindViewById(Android.Resource.Id.Content);

            bottomSheetDialog = new BottomSheetDialog(view?.RootView?.Context);
            // Content cannot become a native view without the page's MauiContext, so a page with
            // no handler throws.
            bottomSheetDialog.SetContentView(bottomSheetContent.ToPlatform(page.Handler?.MauiContext ?? throw new Exception("MauiContext is null")));
            bottomSheetDialog.DismissWithAnimation = true;
            bottomSheetDialog.Behavior.State = -1;
            bottomSheetDialog.Behavior.SetPeekHeight(10, true);
            bottomSheetDialog.Show();
        }

        public static void HideBottomSheet(this Page page)
        {
            // Does nothing when no sheet has been shown yet.
            if (bottomSheetDialog != null)
                bottomSheetDialog.Dismiss();
        }

    }
}
