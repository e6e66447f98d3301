/*
 * Observable key-value cache contract with the same shape as ICacheManager, including the optional
 * encryption flag on Put and Get.
 */
using System;
using System.Reactive;

namespace TORLERO.Core.Contracts;

public interface ICacheService
{
    IObservable<bool> KeyExists(string key);
    IObservable<Unit> Put<T>(string key, T value, bool encrypted = false);
    IObservable<T> Get<T>(string key, bool encrypted = false);
    IObservable<Unit> Remove(string key);
    IObservable<Unit> Flush();
}
