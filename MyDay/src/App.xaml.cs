using System;
using System.IO;
#if ANDROID
using Android.Graphics.Drawables;
#endif
using TORLERO.Core.Startup;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using MyDay.Controls;
using MyDay.Helpers;
using Syncfusion.Licensing;

namespace MyDay;

public partial class App : Application
{
    public App()
    {
        CoreApp.Build(new Startup(), DeviceHelper.GetDeviceInfo(), "Development");

        SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

        InitializeComponent();

#if ANDROID
        EditorHandler.Mapper.AppendToMapping("CustomEditor", (handler, view) =>
        {
            if (view is CustomEditor)
            {
                if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.Q)
                    handler.PlatformView.SetTextCursorDrawable(Resource.Drawable.CursorStyle);

                handler.PlatformView.Background = null;
            }
        });
#endif

        MainPage = GetMainPage();
    }

    protected override void OnStart()
    {
        InitSQLiteRepository();
    }
    private void InitSQLiteRepository()
    {
        ApplicationSetting.DBPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "MyDayDB.db3");
    }

    private Page GetMainPage()
    {
        if (!CoreApp.Instance.GetService<TORLERO.Core.Contracts.IAppState>().IsLoggedIn)
            return new NavigationPage(new WelcomePage());

        return new NavigationPage(new Views.TodosPage());
    }
}
