// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

// Runs Command once the text of the Entry or Editor has not changed for StoppedTypingTimeThreshold milliseconds.
public class UserStoppedTypingBehavior : Behavior<InputView>
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UserStoppedTypingBehavior));

    InputView? view;
    CancellationTokenSource? typing;

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public int StoppedTypingTimeThreshold { get; set; }

    protected override void OnAttachedTo(InputView bindable)
    {
        base.OnAttachedTo(bindable);
        view = bindable;
        // A behaviour does not inherit its view's BindingContext; follow it so the Command binding works.
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnViewBindingContextChanged;
        bindable.TextChanged += OnTextChanged;
    }

    protected override void OnDetachingFrom(InputView bindable)
    {
        bindable.TextChanged -= OnTextChanged;
        bindable.BindingContextChanged -= OnViewBindingContextChanged;
        typing?.Cancel();
        view = null;
        base.OnDetachingFrom(bindable);
    }

    void OnViewBindingContextChanged(object? sender, EventArgs e) => BindingContext = view?.BindingContext;

    async void OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        typing?.Cancel();
        typing = new CancellationTokenSource();
        try
        {
            await Task.Delay(StoppedTypingTimeThreshold, typing.Token);
        }
        catch (TaskCanceledException)
        {
            return;
        }

        if (view?.Dispatcher is { IsDispatchRequired: true } dispatcher)
            dispatcher.Dispatch(RunCommand);
        else
            RunCommand();
    }

    void RunCommand()
    {
        var command = Command;
        if (command?.CanExecute(null) == true)
            command.Execute(null);
    }
}
