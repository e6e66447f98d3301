/*
 * Shared reactive application state with login and offline-mode flags.
 */
using ReactiveUI;
using Splat;

namespace TORLERO.Core.Contracts;

public interface IAppState: IReactiveObject, IEnableLogger
{
    bool IsLoggedIn { get; set; }
    
    bool OfflineMode { get; set; }
}
