// Host stand-in: the app's main (UI) thread, one for the process. One dedicated thread runs a work queue; the dispatcher, its timers,
// MainThread and the thread's SynchronizationContext (so that awaits on it come back to it) all post to that queue.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace MyDay.Host;

public sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;

    public HostDispatcher()
    {
        thread = new Thread(Run) { Name = "main", IsBackground = true };
        thread.Start();
    }

    // What a handler on the main thread threw and nothing caught (a phone's app would crash on it).
    public List<Exception> UnhandledExceptions { get; } = new();

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Timer? timer = null;
        timer = new Timer(_ =>
        {
            timer!.Dispose();
            Dispatch(action);
        });
        timer.Change(delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new HostDispatcherTimer(this);

    IDispatcher? IDispatcherProvider.GetForCurrentThread() => IsDispatchRequired ? null : this;

    void Run()
    {
        SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                lock (UnhandledExceptions)
                    UnhandledExceptions.Add(ex);
                Console.Error.WriteLine($"Unhandled on the main thread: {ex}");
            }
        }
    }

    sealed class MainThreadContext(HostDispatcher dispatcher) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => dispatcher.Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (!dispatcher.IsDispatchRequired)
                d(state);
            else
                dispatcher.RunAsync(() => d(state)).GetAwaiter().GetResult();
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    internal Task RunAsync(Action action)
    {
        var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try
            {
                action();
                done.SetResult();
            }
            catch (Exception ex)
            {
                done.SetException(ex);
            }
        });
        return done.Task;
    }
}

// A timer whose ticks run on the main thread.
sealed class HostDispatcherTimer(HostDispatcher dispatcher) : IDispatcherTimer
{
    Timer? timer;

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning => timer is not null;

    public event EventHandler? Tick;

    public void Start()
    {
        Stop();
        timer = new Timer(_ => dispatcher.Dispatch(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        timer?.Dispose();
        timer = null;
    }

    void OnTick()
    {
        if (timer is null)
            return;
        if (!IsRepeating)
            Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }
}
