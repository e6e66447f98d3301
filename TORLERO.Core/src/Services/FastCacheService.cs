/*
 * Stores typed values as JSON in an IFastCacheService string store, and can pass them through
 * IEncryptionService on the way in and out. Every operation except Flush is deferred, so the store
 * is touched only when the returned observable is subscribed, and again on each new subscription.
 * A missing or empty entry counts as absent: Get then fails with KeyNotFoundException, and
 * KeyExists returns false.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using TORLERO.Core.Contracts;
using Newtonsoft.Json;

namespace TORLERO.Core.Services
{
    public class FastCacheService : ICacheService
    {
        private readonly IFastCacheService _fastCacheService;
        private readonly IEncryptionService _encryptService;

        public FastCacheService(IFastCacheService fastCacheService, IEncryptionService encryptService)
        {
            _encryptService = encryptService;
            _fastCacheService = fastCacheService;
        }

        /// <summary>
        /// Does no work and completes at once with a single Unit, so callers can still chain on it.
        /// </summary>
        public IObservable<Unit> Flush()
        {
            return Observable.Return(Unit.Default);
        }

        public IObservable<T> Get<T>(string key, bool encrypted = false)
        {
            return Observable.Defer(() =>
            {
                var json = _fastCacheService.GetString(key, "");

                // A null value is never stored as an empty string, because Json.NET serializes
                // null as "null". Without encryption, a later Get therefore yields default(T)
                // instead of raising this error.
                if (string.IsNullOrEmpty(json))
                {
                    return Observable.Throw<T>(new KeyNotFoundException());
                }

                json = encrypted ? _encryptService.Decrypt(json) : json;
                var result = JsonConvert.DeserializeObject<T>(json);
                return Observable.Return(result);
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
                var json = JsonConvert.SerializeObject(value);
                json = encrypted ? _encryptService.Encrypt(json) : json;
                _fastCacheService.PutString(key, json);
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
}
