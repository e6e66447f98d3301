#if ANDROID
using Google.Android.Material.BottomSheet;
#endif

using Microsoft.Maui.Platform;

namespace MyDay.Extensions
{
    public static class PageExtensions
    {
        /// <summary>
        /// Holds only the last shown sheet, so a second show replaces the reference that hiding
        /// dismisses.
        /// </summary>
#if ANDROID
        static BottomSheetDialog bottomSheetDialog;
#else
        static ContentPage bottomSheetPage;
        static View bottomSheetPageContent;
#endif
        public static void ShowBottomSheet(this Page page, IView bottomSheetContent, bool dismiss = false)
        {
#if ANDROID
            var activityWindow = Platform.CurrentActivity?.Window;
            var view = activityWindow?.DecorView.FindViewById(Android.Resource.Id.Content);

            bottomSheetDialog = new BottomSheetDialog(view?.RootView?.Context);
            // Content cannot become a native view without the page's MauiContext, so a page with
            // no handler throws.
            bottomSheetDialog.SetContentView(bottomSheetContent.ToPlatform(page.Handler?.MauiContext ?? throw new Exception("MauiContext is null")));
            bottomSheetDialog.DismissWithAnimation = true;
            bottomSheetDialog.Behavior.State = BottomSheetBehavior.StateExpanded;
            bottomSheetDialog.Behavior.SetPeekHeight(10, true);
            bottomSheetDialog.Show();
#else
            // No platform sheet here: MAUI itself shows the sheet's view in its page's place until it is hidden.
            // (A modal page would make the page disappear, which a bottom sheet does not.)
            if (bottomSheetPage != null && bottomSheetPage != page)
                bottomSheetPage.HideBottomSheet();
            if (bottomSheetPage == null)
            {
                bottomSheetPage = (ContentPage)page;
                bottomSheetPageContent = bottomSheetPage.Content;
            }
            bottomSheetPage.Content = (View)bottomSheetContent;
#endif
        }

        public static void HideBottomSheet(this Page page)
        {
#if ANDROID
            // Does nothing when no sheet has been shown yet.
            if (bottomSheetDialog != null)
                bottomSheetDialog.Dismiss();
#else
            // Does nothing when no sheet is shown; else gives the page its own content back.
            if (bottomSheetPage != null)
            {
                bottomSheetPage.Content = bottomSheetPageContent;
                bottomSheetPage = null;
                bottomSheetPageContent = null;
            }
#endif
        }

    }
}
