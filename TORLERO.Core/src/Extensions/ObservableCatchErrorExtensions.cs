/*
 * Rx operators that handle a chosen exception type in one of several ways: alert the user, prompt
 * to retry and resubscribe, swallow it, log and rethrow it, or ignore it by runtime type. Some
 * take a condition that narrows which caught exceptions are handled, and non-matching ones are
 * rethrown unchanged. An optional callback runs before the handling.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using TORLERO.Core.Contracts;
using TORLERO.Core.Startup;
using static System.Reactive.Linq.Observable;

namespace TORLERO.Core.Extensions;

public static class ObservableCatchErrorExtensions
{
    public static IObservable<T> CatchAlert<T, TExp>(this IObservable<T> This, IInteractionHelper interactionHelper, Func<TExp?,bool>? condition, Action? next = null) where TExp : Exception
    {
        return This.Catch<T, TExp>(ex =>
        {
            // A null condition handles every TExp.
            if (condition == null || condition(ex))
            {
                next?.Invoke();
                // The alert's own values are dropped, so once the alert completes the stream
                // completes with no further items. An error from the alert itself propagates.
                return interactionHelper.ShowAlert(interactionHelper.GetAlertMessage(ex)).SelectMany(_ => Observable.Empty<T>());
            }
            
            return Throw<T>(ex);
        });
    }

    public static IObservable<T> CatchAlert<T, TExp>(this IObservable<T> This, IInteractionHelper interactionHelper) where TExp : Exception
    {
        return This.CatchAlert<T, TExp>(interactionHelper, null);
    }
    
    public static IObservable<T> CatchAlert<T>(this IObservable<T> This, IInteractionHelper interactionHelper)
    {
        return This.CatchAlert<T, Exception>(interactionHelper, null);
    }
    
    public static IObservable<T> CatchAlert<T>(this IObservable<T> This)
    {
        // Resolves the helper from CoreApp at call time, so the service must be registered before
        // this overload runs.
        var interactionHelper = CoreApp.Instance.GetService<IInteractionHelper>();
        return This.CatchAlert<T, Exception>(interactionHelper, null);
    }
    

    public static IObservable<T> CatchRetry<T, TExp>(this IObservable<T> This, IInteractionHelper interactionHelper, Func<TExp?, bool>? condition, bool cancelable = true, Action? next = null)
        where TExp : Exception
    {
        return This.Catch<T, TExp>(ex =>
        {
            if (condition == null || condition(ex)) 
            {
                next?.Invoke();
                // Each value the prompt emits resubscribes to the original source, which restarts
                // it, wrapped in the same CatchRetry so another failure prompts again. A prompt
                // that completes without emitting ends the stream empty.
                return interactionHelper.ShowShouldRetry(interactionHelper.GetRetryMessage(ex), cancelable, 
                    interactionHelper.GetRetryTitle(ex)).SelectMany(_=>This.CatchRetry<T, TExp>(interactionHelper, condition, cancelable, next)); 
            }

            
            return Throw<T>(ex);
        });
    }


    public static IObservable<T> CatchRetry<T, TExp>(this IObservable<T> This, IInteractionHelper interactionHelper,  bool cancelable = true)
        where TExp : Exception
    {
        return This.CatchRetry<T, TExp>(interactionHelper, null, cancelable);
    }
    
    public static IObservable<T> CatchSilent<T, TExp>(this IObservable<T> This, Func<TExp?,bool> condition, Action next)where TExp : Exception
    {
        return This.Catch<T, TExp>(ex =>
        {
            if (condition(ex))
            {
                // Runs next and then completes empty; a false condition rethrows instead.
                next?.Invoke();
                return Observable.Empty<T>();
            }
            
            return Throw<T>(ex);
        });
    }

    public static IObservable<T> CatchSilent<T, TExp>(this IObservable<T> This) where TExp : Exception
    {
        // Swallows every TExp and completes.
        return This.Catch<T, TExp>((TExp _) => Observable.Empty<T>());
    }
    
    
    public static IObservable<T> CatchSilent<T, TExp1, TExp2>(this IObservable<T> This) where TExp1:Exception where TExp2 : Exception
    {
        // Each layer catches one type in turn, and an error matching none of them passes through
        // all of them.
        return This.CatchSilent<T, TExp1>().CatchSilent<T, TExp2>();
    }
    
    public static IObservable<T> CatchSilent<T, TExp1, TExp2, TExp3>(this IObservable<T> This) where TExp1:Exception where TExp2 : Exception where TExp3 : Exception 
    {
        return This.CatchSilent<T, TExp1>().CatchSilent<T, TExp2>().CatchSilent<T, TExp3>();
    }

    public static IObservable<T> CatchLogged<T>(this IObservable<T> This)
    {
        return This.CatchLoggedExp<T, Exception>(null);
    }
    
    public static IObservable<T> CatchLoggedExp<T, TExp>(this IObservable<T> This, Action? next = null) where TExp: Exception
    {
        return This.Catch<T, TExp>(ex =>
        {
            // Writes only the message to the console and rethrows, so subscribers still get the
            // error.
            Console.WriteLine(ex.Message);
            next?.Invoke();
            return Throw<T>(ex);
        });
    }


    public static IObservable<T> IgnoreException<T>(this IObservable<T> This, Type expType, Action? next = null)
    {
        return This.Catch<T, Exception>(ex =>
        {
            // Matches the exact type or any class derived from it; an interface type never matches
            // here.
            if (ex.GetType() == expType || ex.GetType().IsSubclassOf(expType))
            {
                next?.Invoke();
                return Observable.Empty<T>();
            }
            return Throw<T>(ex);
        });
    }
}
