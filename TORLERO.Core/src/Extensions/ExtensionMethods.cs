/*
 * General helpers for awaiting tasks without resuming on the captured context, and for timing and
 * busy-indicator wrappers that run code at subscribe and at termination. They also cover serial
 * and nested observable composition, null filtering, element-wise array comparison, an empty-safe
 * maximum and removal of a fixed set of special characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TORLERO.Core.Models;
using ReactiveUI;
using static System.Reactive.Linq.Observable;

namespace TORLERO.Core.Extensions;

public static class ExtensionMethods
{
    /// <summary>
    /// Without the captured context, code after the await may continue on any thread.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public static System.Runtime.CompilerServices.ConfiguredTaskAwaitable<TResult> AnyContext<TResult>(this Task<TResult> task)
    {
        return task.ConfigureAwait(false);
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static System.Runtime.CompilerServices.ConfiguredTaskAwaitable AnyContext(this Task task)
    {
        return task.ConfigureAwait(continueOnCapturedContext: false);
    }

    public static IObservable<T> TimeIt<T>(this IObservable<T> This, string label)
    {
        return System.Reactive.Linq.Observable.Create<T>(
            o =>
            {
                // Each subscription gets its own stopwatch, timed from subscribe until completion,
                // error or disposal.
                var watch = new System.Diagnostics.Stopwatch();
                watch.Start();
                return This.Finally(() =>
                {
                    watch.Stop();
                    System.Console.WriteLine($"[TimeIT][{label}]----{watch.ElapsedMilliseconds}ms");
                }).Subscribe(o);
            });
    }
    
    public static IObservable<T> WhereNotNull<T>(this IObservable<T?> This) where T : class
    {
        // The null-forgiving operator only changes the element type; the nulls are already
        // filtered out.
        return System.Reactive.Linq.Observable.Where(This, e => e != null)!;
    }

    public static IObservable<T2> ThenCreate<T, T2>(this IObservable<T> This, Func<T, IObserver<T2>, IDisposable> func)
    {
        // SelectMany merges the inner streams, so streams created for different source values may
        // interleave.
        return This.SelectMany(res => Create<T2>(o =>
        {
            return func(res, o);
        }));
    }


    public static IObservable<T> SerialMap<T, T1>(this IEnumerable<T1> items, Func<T1, IObservable<T>> mapFunc)
    {
        // Concat subscribes to each mapped observable only after the previous one completes, so
        // results keep item order and an error stops the rest.
        return items.Select(mapFunc).Concat();
    }
    
    public static IObservable<T> SerialMap<T, T1>(this IObservable<T1> items, Func<T1, IObservable<T>> mapFunc)
    {
        return items.Select(mapFunc).Concat();
    }

    public static IObservable<T> WhenAnySelf<T2, T>(this T2 obj, Func<T2, T> mapFunc) where T2: ReactiveObject
    {
        // Emits mapFunc(obj) on every Changed notification, with no value at subscribe.
        return obj.WhenAnyObservable(x => x.Changed).Select(_ => mapFunc(obj));
    }
    
    public static bool ArrayEquals<T>(this T[] items, T[] items2, Func<T, T, bool> comparer)
    {
        // A null second array counts as unequal. Otherwise the method stops at the first pair the
        // comparer rejects: [1,2] against [1,3] returns false at index 1.
        if (items2 == null)
            return false;
        var count = items.Length;
        if (count != items2.Length) return false;
        for (int i = 0; i < count; i++)
        {
            if (comparer(items[i], items2[i])) continue;
            return false;
        }

        return true;
    }

    public static void DoEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items) action(item);
    }

    public static T? SafeMax<T>(this IEnumerable<T> items)
    {
        // Guards the empty case, where Max throws for non-nullable value types; Count() and Max()
        // enumerate the sequence twice.
        if (items == null || items.Count() == 0) return default(T);
        return items.Max();
    }
    
    
    public static IObservable<T> ShowBusyIndicator<T>(this IObservable<T> stream, Action onStart, Action onFinished)
    {
        return Create<T>(observer =>
        {
            // onStart runs synchronously at each subscription, and onFinished runs on completion,
            // error or unsubscription.
            onStart();
            return stream.Finally(() => onFinished()).Subscribe(observer);
        });
    }

    public static string FilterSpecialCharacters(this string text)
    {
        var specialCharacters = new List<char>() { '/', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '_', '+', '{', '}', '|', ';', ':', '"',',', '<', '.', '>', '?', '`', '~' };
        // Joins the list into one regex character class whose members are literal, so "a.b@c_d"
        // becomes "abcd". Hyphens, brackets and backslashes are not in the list and are kept.
        var filter = "[" + string.Concat(specialCharacters) + "]";
        return Regex.Replace(text, filter, string.Empty);
    }
}
