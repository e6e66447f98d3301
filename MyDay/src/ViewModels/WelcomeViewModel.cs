/*
 * A view model for the welcome flow. It holds the sign-up, login and recovery view models it is
 * given, passes the dispatcher to its base, and fills a fixed list of three intro pages.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TORLERO.Core.Startup;
using MyDay.Models;
using MyDay.ViewModels.Base;

namespace MyDay.ViewModels;

public partial class WelcomeViewModel : ViewModelBase
{
    public SignupViewModel SignupVM { get; private set; }   
    public LoginViewModel LoginVM { get; private set; }  
    public ForgotPasswordViewModel RecoveryVM { get; set; }

    /// <summary>
    /// The toolkit's source generator turns these fields into IntroPages and
    /// IsSignupFirstTabVisible properties that raise change notifications. The sign-up first tab
    /// starts out visible.
    /// </summary>
    [ObservableProperty] ObservableCollection<IntroModel> introPages;
    [ObservableProperty] bool isSignupFirstTabVisible = true;

    public WelcomeViewModel(SignupViewModel signupVM, LoginViewModel loginVM, ForgotPasswordViewModel recoveryVM, Microsoft.Maui.Dispatching.IDispatcher dispatcher) : base(dispatcher)
    {
        SignupVM = signupVM;
        LoginVM = loginVM;
        RecoveryVM = recoveryVM;
        
        IntroPages = new ObservableCollection<IntroModel>
        {
            new IntroModel{Id = 1, Title = "Turn Time Effective", Description = "Create a daily planner and get a hold of your clock", Image = "time.png"},
            new IntroModel{Id = 2, Title = "Make it Simple", Description = "Effortless task management helps you start you day, lets set out", Image = "simple.png"},
            new IntroModel{Id = 3, Title = "Stay Organised", Description = "Increase productivity by getting organized in just a few taps", Image = "organized.png"},
        };
    }
}
