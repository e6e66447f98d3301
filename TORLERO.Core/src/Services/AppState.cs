/*
 * Holds app-wide state for binding. The logged-in flag is kept in the fast cache so it lasts
 * beyond the process, while offline mode lives only in memory.
 */
using TORLERO.Core.Contracts;
using TORLERO.Core.Services;
using ReactiveUI;
using Splat;

namespace TORLERO.Core.Services
{
    public class AppState : ReactiveObject, IAppState
    {
        private readonly IFastCacheService cacheService;

        public AppState(IFastCacheService cacheService)
        {
            this.cacheService = cacheService;
        }

        public bool IsLoggedIn
        {
            get => cacheService.GetBoolean("STATE_IS_LOGGED_IN", false);
            // Raises a change notice on every set, even when the value is unchanged.
            set
            {
                cacheService.PutBoolean("STATE_IS_LOGGED_IN", value);
                this.RaisePropertyChanged();
            }
        }

        private bool _offlineMode;
        public bool OfflineMode
        {
            get => _offlineMode;
            set => this.RaiseAndSetIfChanged(ref _offlineMode, value);
        }
    }
}
