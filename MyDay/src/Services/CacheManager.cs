/*
 * Provides a reactive key-value cache on top of the string store. Values are serialized to JSON
 * and, when asked, passed through the encryption service before being stored under a key, and
 * reads reverse those steps. Each operation is wrapped in Observable.Defer, so the store is
 * touched only on subscription, and every new subscription repeats the work. Flush emits a single
 * Unit without touching the store.
 */
using TORLERO.Core.Contracts;
using TORLERO.Core.Startup;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;

namespace MyDay.Services;

public class CacheManager : ICacheManager
{
    readonly IFastCacheService _fastCacheService;
    readonly IEncryptionService _encryptService;

    public CacheManager(IFastCacheService fastCacheService, IEncryptionService encryptService)
    {
        _encryptService = encryptService;
        _fastCacheService = fastCacheService;
    }

    public IObservable<Unit> Flush()
    {
        return Observable.Return(Unit.Default);
    }

    public IObservable<T> Get<T>(string key, bool encrypted = false)
    {
        return Observable.Defer(() =>
        {
            string val = _fastCacheService.GetString(key, "");

            // The store is read with an empty default, so a missing key and a stored empty string
            // both count as absent, and the sequence fails with KeyNotFoundException instead of
            // emitting a default value.
            if (string.IsNullOrEmpty(val))
                return Observable.Throw<T>(new KeyNotFoundException());

            // Decryption happens before deserialization, so Get must be called with the same
            // encrypted flag that Put used for this key.
            val = encrypted ? _encryptService.Decrypt(val) : val;

            return Observable.Return(JsonConvert.DeserializeObject<T>(val));
        });
    }

    public IObservable<bool> KeyExists(string key)
    {
        return Observable.Defer(() =>
        {
            return Observable.Return(!string.IsNullOrEmpty(_fastCacheService.GetString(key, "")));
        });
    }

    public IObservable<Unit> Put<T>(string key, T value, bool encrypted = false)
    {
        return Observable.Defer(() =>
        {
            var result = JsonConvert.SerializeObject(value);
            // Encryption wraps the JSON text, so the stored value is the encrypted form of the
            // whole serialized object.
            result = encrypted ? _encryptService.Encrypt(result) : result;

            _fastCacheService.PutString(key, result);

            return Observable.Return(Unit.Default);
        });
    }

    public IObservable<Unit> Remove(string key)
    {
        return Observable.Defer(() =>
        {
            _fastCacheService.Remove(key);

            return Observable.Return(Unit.Default);
        });
    }
}
