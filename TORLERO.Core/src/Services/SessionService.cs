/*
 * Keeps session data and client credentials in memory as observable properties and persists both,
 * encrypted, in an ICacheManager under two fixed keys. Each write goes to the cache first and
 * updates the property only after the put and flush succeed.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using TORLERO.Core.Contracts;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Models;
using ReactiveUI;

namespace TORLERO.Core.Services
{
    public class SessionService : ReactiveObject, ISessionService
    {
        private const string KEY_CLIENT_CREDENTIALS = "key_credentials";
        private const string KEY_SESSION_DATA = "key_session";

        private readonly ICacheManager cache;
        /// <summary>
        /// Set when RestoreFromCache ends for any reason, including an error, so EnsureRestored
        /// does not try a failed restore again.
        /// </summary>
        private bool isRestored;

        public SessionService(ICacheManager cache)
        {
            this.cache = cache;
        }

        private ClientCredentialsDto _clientCredentials;
        public ClientCredentialsDto ClientCredentials
        {
            get => _clientCredentials;
            private set => this.RaiseAndSetIfChanged(ref _clientCredentials, value);
        }

        private SessionData _data;
        public SessionData Data
        {
            get => _data;
            private set => this.RaiseAndSetIfChanged(ref _data, value);
        }

        public IObservable<Unit> EnsureRestored()
        {
            return Observable.Defer(() =>
            {
                // The flag is checked at subscription time, so two subscriptions made before the
                // first restore finishes will both read the cache.
                if (isRestored)
                {
                    return Observable.Return(Unit.Default);
                }
                return RestoreFromCache().SubscribeOn(RxApp.TaskpoolScheduler);
            });
        }

        public IObservable<Unit> InvalidateSession()
        {
            // Stores null under the session key instead of removing it, then sets Data to null.
            return SetSession(null);
        }

        public IObservable<Unit> RestoreFromCache()
        {
            // A missing session key leaves Data unchanged and still goes on to read the
            // credentials. A missing credentials key ends with Unit, and errors of any other type
            // reach the caller.
            return cache.Get<SessionData>(KEY_SESSION_DATA, encrypted: true)
                .Select(data => Data = data)
                .Catch((KeyNotFoundException ex) => Observable.Return<SessionData>(null))
                .SelectMany(_ => cache.Get<ClientCredentialsDto>(KEY_CLIENT_CREDENTIALS, encrypted: true))
                .Select(client => ClientCredentials = client)
                .Select(_ => Unit.Default)
                .Catch((KeyNotFoundException ex) => Observable.Return(Unit.Default))
                .Finally(() => isRestored = true);
        }


        public IObservable<Unit> SetClientCredentials(ClientCredentialsDto clientCredentials)
        {
            return cache.Put(KEY_CLIENT_CREDENTIALS, clientCredentials, encrypted: true)
                .SelectMany(_ => cache.Flush())
                .Do(_ =>
                {
                    ClientCredentials = clientCredentials;
                });
        }

        public IObservable<Unit> SetSession(SessionData data)
        {
            return cache.Put(KEY_SESSION_DATA, data, encrypted: true)
                .SelectMany(_ => cache.Flush())
                .Do(_ =>
                {
                    Data = data;
                });
        }

        public IObservable<Unit> UpdateUserInfo(BasicUserDto userData)
        {
            // Data is read at call time, not on subscription, so it must be non-null or this
            // throws at once. The tokens and expiry are copied over, and only the user info is
            // replaced.
            return SetSession(
                new SessionData(Data.AccessToken, Data.RefreshToken, Data.AccessTokenExpiresOn, userData)
            );

        }
    }
}
