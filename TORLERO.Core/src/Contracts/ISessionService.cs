/*
 * Session contract that holds the client credentials and optional session data. It offers
 * observable operations to restore them from cache, set them, update the user info or invalidate
 * the session.
 */
using System;
using System.Reactive;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Models;

namespace TORLERO.Core.Contracts;

public interface ISessionService
{
    IObservable<Unit> InvalidateSession();
    IObservable<Unit> EnsureRestored();
    IObservable<Unit> RestoreFromCache();
    IObservable<Unit> SetClientCredentials(ClientCredentialsDto clientCredentials);
    IObservable<Unit> SetSession(SessionData data);
    IObservable<Unit> UpdateUserInfo(BasicUserDto userData);
    
    ClientCredentialsDto ClientCredentials { get; }
    SessionData? Data { get; }
}
