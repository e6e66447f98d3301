using System.Collections.ObjectModel;
using DynamicData;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Api.DTO.Requests;
using Plugin.Maui.Audio;
using MyDay.Constants;

namespace MyDay.ViewModels
{
	public partial class TodosViewModel : ViewModelBase
    {
        #region "Fields"
        private readonly IAudioManager _audioManager;
        private readonly IConnectivity _connectivity;
        private readonly IDispatcher _dispatcher;
        private readonly IInteractionHelper _interactionHelper;
        private readonly ISessionService _sessionService;
        private readonly ISettingsService _settingsService;
        private readonly IRepository<Todo> _todoRepo;
        private readonly IRepository<Step> _stepRepo;
        /// <summary>
        /// Server operations; GetAll, CreateOrUpdate and Delete return observables that this class
        /// either awaits or starts with Subscribe.
        /// </summary>
        private readonly TodoManager _manager;
        // Sign-in and the page's appearing each ask for a sync: one at a time, or both insert the same online todos.
        private readonly SemaphoreSlim _syncLock = new(1, 1);
        #endregion
        #region "Properties"
        [ObservableProperty]
        private string greetingText;

        [ObservableProperty]
        private string dayTimeIcon;

        /// <summary>
        /// The bound list; LoadOfflineTasks and Login assign a new collection rather than editing
        /// it, so anything holding the old instance stops seeing changes.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Todo> todos;

        [ObservableProperty]
        private ObservableCollection<Todo> completedTodos;

        [ObservableProperty]
        private ObservableCollection<Todo> importantTodos;

        [ObservableProperty]
        private ObservableCollection<string> tasks;

        [ObservableProperty]
        private Todo newTodo = new Todo();

        [ObservableProperty]
        private Todo editTodo = new Todo();

        [ObservableProperty]
        private string newStepTitle;

        [ObservableProperty]
        private string _userDisplayName;

        [ObservableProperty]
        private string _userEmail;

        [ObservableProperty]
        private bool isRefreshing;

        [ObservableProperty]
        private int todosCount;

        [ObservableProperty]
        private bool _isNewStepVisible;

        [ObservableProperty]
        private bool _isNotesVisible;

        /// <summary>
        /// Starts true so the empty-state view shows until the first load sets it.
        /// </summary>
        [ObservableProperty]
        private bool _isListEmpty = true;

        [ObservableProperty]
        private bool _isStepsListEmpty;

        [ObservableProperty]
        private ObservableCollection<SortByEnum> _sortTypes;

        /// <summary>
        /// Backing fields holding the last value read from or written to preferences; a getter
        /// returns the field as is only when nothing is stored.
        /// </summary>
        private SortByEnum _selectedSortType;
        private SortDirection _selectedSortDirection;

        /// <summary>
        /// Resolves this view model from the app's service container on every access; Logout's
        /// cleanup uses it to clear IsBusy.
        /// </summary>
        public static TodosViewModel ViewModel => CoreApp.Instance.GetService<TodosViewModel>();

        public SignupViewModel SignupVM { get; private set; }
        public LoginViewModel LoginVM { get; private set; }
        public ForgotPasswordViewModel RecoveryVM { get; set; }

        public TodoManager Manager => _manager;

        public SortByEnum SelectedSortType
        {
            get
            {
                // Preferences are the source of truth. Each read re-parses the stored enum name
                // and refreshes the field, so a saved value wins. An empty string means nothing is
                // saved yet, and the field's current value is returned. A stored name that is not
                // a SortByEnum member makes Enum.Parse throw.
                var type = global::Microsoft.Maui.Storage.Preferences.Default.Get(KeyStrings.sortby_key, string.Empty);

                if (!string.IsNullOrEmpty(type))
                {
                    return _selectedSortType = Enum.Parse<SortByEnum>(type);
                }

                return _selectedSortType;
            }
            set
            {
                // Saved before SetProperty so that the getter, which reads preferences, already
                // returns the new value when the change notification fires.
                global::Microsoft.Maui.Storage.Preferences.Default.Set(KeyStrings.sortby_key, value.ToString());

                SetProperty(ref _selectedSortType, value);
            }
        }
        public SortDirection SelectedSortDirection
        {
            get
            {
                // Same preference-first read as SelectedSortType, using the direction key.
                var type = global::Microsoft.Maui.Storage.Preferences.Default.Get(KeyStrings.sortdirection_key, string.Empty);

                if (!string.IsNullOrEmpty(type))
                {
                    return _selectedSortDirection = Enum.Parse<SortDirection>(type);
                }

                return _selectedSortDirection;
            }
            set
            {
                global::Microsoft.Maui.Storage.Preferences.Default.Set(KeyStrings.sortdirection_key, value.ToString());

                SetProperty(ref _selectedSortDirection, value);
            }
        }
        #endregion
        #region "Commands"
        public IAsyncRelayCommand AddTodoCommand { get; private set; }
        public IAsyncRelayCommand UpdateTodoCommand { get; private set; }
        public IAsyncRelayCommand ClearTodosCommand { get; private set; }
        public IAsyncRelayCommand LoginCommand { get; private set; }
        public IAsyncRelayCommand LogoutCommand { get; private set; }
        public IAsyncRelayCommand AddStepCommand { get; private set; }
        #endregion
        // Constructor
        public TodosViewModel(IAudioManager audioManager, IConnectivity connectivity, IDispatcher dispatcher, IInteractionHelper interactionHelper,
            ISessionService sessionService, ISettingsService settingsService, IRepository<Todo> todoRepo,
            IRepository<Step> stepRepo, TodoManager manager, SignupViewModel signupVM, LoginViewModel loginVM, ForgotPasswordViewModel recoveryVM)
           :base(dispatcher)
        {
            _audioManager = audioManager;
            _connectivity = connectivity;
            _dispatcher = dispatcher;
            _interactionHelper = interactionHelper;
            _sessionService = sessionService;
            _settingsService = settingsService;
            _todoRepo = todoRepo;
            _stepRepo = stepRepo;
            _manager = manager;

            SignupVM = signupVM;
            LoginVM = loginVM;
            RecoveryVM = recoveryVM;

            // Methods without the RelayCommand attribute get their commands built here; methods
            // marked with the attribute get generated commands such as RefreshTodosCommand.
            AddTodoCommand = new AsyncRelayCommand(AddTodo);
            UpdateTodoCommand = new AsyncRelayCommand(UpdateTodo);
            LoginCommand = new AsyncRelayCommand(Login);
            LogoutCommand = new AsyncRelayCommand(Logout);
            AddStepCommand = new AsyncRelayCommand(AddStep);

            // Starts empty so Insert and Remove calls work before the first load replaces the
            // collection.
            Todos = new ObservableCollection<Todo>();

            // Only Date and Title are offered; LoadOfflineTasks falls back to the Date ordering
            // for any other value.
            SortTypes = new ObservableCollection<SortByEnum>
            {
                SortByEnum.Date,
                SortByEnum.Title
            };

            // Sign-up and login trigger a foreground sync that raises IsBusy; the page's request
            // runs as background work, which shows the cached list first and keeps IsBusy off.
            MessagingCenter.Instance.Subscribe<SignupViewModel>(this, MessageStrings.SYNC_AND_CACHE, async (vm) => await SyncAndCache());
            MessagingCenter.Instance.Subscribe<LoginViewModel>(this, MessageStrings.SYNC_AND_CACHE, async (vm) => await SyncAndCache());
            MessagingCenter.Instance.Subscribe<TodosPage>(this, MessageStrings.SYNC_AND_CACHE, async (vm) => await SyncAndCache(true));
        }
		

        #region "Refresh Command"
        /// <summary>
        /// Pull-to-refresh runs a background sync; the finally clears IsRefreshing even if the sync
        /// throws.
        /// </summary>
        [RelayCommand]
        private async Task RefreshTodos()
        {
            IsRefreshing = true;

			try
			{
                await SyncAndCache(true); 
            }
			finally
			{
                IsRefreshing = false;
            }
        }

		#endregion

		#region "Cache Data"

		public async Task<List<Todo>> LoadOfflineTasks(bool isLoading = false)
        {
            try {
                await _dispatcher.DispatchAsync(async () => {
                    if (isLoading)
                        IsBusy = true;

                    List<Todo>? todos = await _todoRepo.Get();

                    for (int i = 0; i < todos.Count; i++)
                    {
                        Todo todo = todos[i];
                        List<Step>? todoSteps = await _stepRepo.Get(s => s.TodoId == todo.TodoId, s => s.Id);
                        todo.Steps = new ObservableCollection<Step>(todoSteps);
                    }

                    // With ACS, Date sorts newest first and Title sorts A to Z; otherwise Date
                    // sorts oldest first and Title sorts Z to A. The default label sits on the
                    // Date case, so any unlisted type uses the Date ordering.
                    if (SelectedSortDirection == SortDirection.ACS)
                    {
                        switch (SelectedSortType)
                        {
                            case SortByEnum.Date:
                            default:
                                Todos = new ObservableCollection<Todo>(todos.OrderByDescending(t => t.CreatedAt));
                                break;
                            case SortByEnum.Title:
                                Todos = new ObservableCollection<Todo>(todos.OrderBy(t => t.Title));
                                break;
                        }
                    }
                    else
                    {
                        switch (SelectedSortType)
                        {
                            case SortByEnum.Date:
                            default:
                                Todos = new ObservableCollection<Todo>(todos.OrderBy(t => t.CreatedAt));
                                break;
                            case SortByEnum.Title:
                                Todos = new ObservableCollection<Todo>(todos.OrderByDescending(t => t.Title));
                                break;
                        }
                    }

                    IsListEmpty = Todos?.Count < 1;
                    TodosCount = Todos
                    .Where(t => t.IsCompleted == false)
                    .Count();

                });

                // Read after the dispatched work has finished, so it reflects the rebuilt
                // collection.
                return Todos.ToList();
            } 
            catch (Exception e)
            {

                GlobalMethods.TrackError(e);
            }
            finally
            {
                if (isLoading)
                    IsBusy = false;
            }

            // Reached only after an exception.
            return new List<Todo>();
        }

        /// <summary>
        /// Two-way merge between the server and the local store, run behind _syncLock. Signed-out
        /// users are sent to the welcome page. Offline devices skip the merge and only reload the
        /// cache in the finally.
        /// </summary>
        public async Task SyncAndCache(bool isBackgroundWork = false)
        {
            await _syncLock.WaitAsync();
            try
            {
                if(isBackgroundWork)
                {
                    await LoadOfflineTasks();
                }

                IsBusy = isBackgroundWork == false;

                if (AppState.IsLoggedIn == false)
                {
                    // Signed-out path: Login empties the list and opens the welcome page, and no
                    // server merge is attempted.
                    Login();
                }
                else if (_connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Load Online Tasks
                    var onlineTodos = await _manager
                    .GetAll()
                    .Finally(() =>
                    {
                        UserDisplayName = _sessionService.Data.UserInfo.Name;
                        UserEmail = _sessionService.Data.UserInfo.Email;
                    })
                    .CatchAlert();

                    var offlineTodos = await LoadOfflineTasks();

                    var todos = new ObservableCollection<Todo>(offlineTodos);

                    foreach (var onlineTodo in onlineTodos)
                    {
                        var offlineTodo = await _todoRepo
                        .Get(t => t.TodoId == onlineTodo.TodoId);

                        if (offlineTodo is null)
                        {
                            if (onlineTodo.CreatedAt != null)
                            {
                                onlineTodo.CreatedAt = onlineTodo.CreatedAt.Value.ToLocalTime();
                            }
                            if (onlineTodo.CompletedAt != null)
                            {
                                onlineTodo.CompletedAt = onlineTodo.CompletedAt.Value.ToLocalTime();
                            }
                            if (onlineTodo.CreatedAt is null)
                            {
                                onlineTodo.CreatedAt = DateTime.Now;
                            }
                            if (onlineTodo.CompletedAt is null)
                            {
                                onlineTodo.CompletedAt = DateTime.MinValue;
                            }

                            await _todoRepo.Insert(onlineTodo);

                            todos.Insert(0, onlineTodo);
                        }
                        else
                        {
                            // The server stamp is converted to local time so it compares against
                            // local UpdatedAt values, which this class writes with DateTime.Now.
                            DateTime? updateDatetime = onlineTodo.UpdatedAt;

                            if (updateDatetime != null)
                            {
                                updateDatetime = ((DateTime)updateDatetime).ToLocalTime();
                            }

                            // If the local task is deleted, delete the task on the server as well
                            if (offlineTodo.IsDeleted)
                            {
                                await _manager.Delete(onlineTodo);
                            }
                            // If need update the local task with latest server record data not vice versa
                            else if (offlineTodo.UpdatedAt == null || offlineTodo.UpdatedAt < updateDatetime)
                            {
                                // The server copy wins when the local one has no stamp or an older
                                // one. A lifted comparison with a null server time is false, so a
                                // stamped local copy is then kept. Example: local 10:05 against
                                // server 10:00 keeps local, and the second pass below pushes it
                                // up.
                                offlineTodo.Title = onlineTodo.Title;
                                offlineTodo.IsCompleted = onlineTodo.IsCompleted;
                                offlineTodo.Steps = onlineTodo.Steps;
                                offlineTodo.Notes = onlineTodo.Notes;
                                offlineTodo.UpdatedAt = updateDatetime;
                                offlineTodo.CreatedAt = onlineTodo.CreatedAt;
                                offlineTodo.CompletedAt = onlineTodo.CompletedAt;

                                if (offlineTodo != null)
                                {
                                    await _todoRepo.InsertOrReplaceAsync(offlineTodo);
                                }
                            }
                        }

                        // insert steps
                        foreach (var step in onlineTodo.Steps)
                        {
                            // A server step with no id gets a new Guid, so the lookup below finds
                            // no row and the step is inserted.
                            if (step.StepId == Guid.Empty)
                            {
                                step.StepId = Guid.NewGuid();
                            }

                            var stepToUpdate = await _stepRepo.Table().FirstOrDefaultAsync(s => s.StepId == step.StepId);

                            if (stepToUpdate == null)
                            {
                                await _stepRepo.Insert(step);
                            }
                            else
                            {
                                stepToUpdate.TodoId = step.TodoId;
                                stepToUpdate.IsCompleted = step.IsCompleted;
                                stepToUpdate.Title = step.Title;

                                await _stepRepo.Update(stepToUpdate);
                            }
                        }
                    }
                    offlineTodos = await LoadOfflineTasks();
                    todos = new ObservableCollection<Todo>(offlineTodos);

                    // Check if any records are needed to be synced with backend
                    foreach (var offlineTodo in todos)
                    {
                        if (offlineTodo?.TodoId is null || offlineTodo.TodoId == Guid.Empty)
                        {
                            offlineTodo.TodoId = Guid.NewGuid();
                        }
                        if (offlineTodo.CreatedAt is null)
                        {
                            offlineTodo.CreatedAt = DateTime.Now;
                        }
                        if (offlineTodo.CompletedAt is null)
                        {
                            offlineTodo.CompletedAt = DateTime.MinValue;
                        }

                        var steps = offlineTodo.Steps.ToList();

                        foreach (var item in steps)
                        {
                            if (item.StepId == Guid.Empty)
                            {
                                item.StepId = Guid.NewGuid();
                            }

                            item.TodoId = offlineTodo.TodoId;
                            item.TaskId = offlineTodo.Id;
                        }

                        offlineTodo.Steps = new ObservableCollection<Step>(steps);

                        var updatedTodo = onlineTodos.FirstOrDefault(x => x.TodoId == offlineTodo.TodoId);

                        var onlineUpdatedAt = updatedTodo?.UpdatedAt?.ToLocalTime();

                        if (updatedTodo != null && onlineUpdatedAt < offlineTodo.UpdatedAt)
                        {
                            // Subscribe starts the request without waiting, and the loop moves on.
                            _manager.CreateOrUpdate(offlineTodo, false).Subscribe();
                            continue;
                        }

                        if (updatedTodo is null)
                        {
                            if (offlineTodo.IsTaskOfflineCreated)
                            {

                                // The flag is cleared and the row saved in the Finally, which runs
                                // whether the create succeeds or fails.
                                _manager.CreateOrUpdate(offlineTodo, true).Finally(async () =>
                                {
                                    offlineTodo.IsTaskOfflineCreated = false;
                                    await _todoRepo.Update(offlineTodo);
                                }).Subscribe();

                                continue;
                            }

                            await _todoRepo.Delete(offlineTodo);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                GlobalMethods.TrackError(e);
            }
            finally
            {
                IsBusy = false;

                GetGreetingText();

                _ = await LoadOfflineTasks();
                _syncLock.Release();
            }
        }

        #endregion

        #region Task Operations

        public async Task AddTodo()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(NewTodo?.Title))
                    return;

                var newTodo = new Todo
                {
                    TodoId = Guid.NewGuid(),
                    Title = NewTodo?.Title,
                    IsCompleted = false,
                    Notes = string.Empty,
                    IsImportant = false,
                    CreatedAt = DateTime.Now,
                    UpdatedAt = DateTime.Now,
                    CompletedAt = DateTime.MinValue,
                    Steps = [],
                    IsTaskOfflineCreated = false,
                };

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    newTodo.IsTaskOfflineCreated = true;

                // Shown only if the store reports at least one row written.
                if (await _todoRepo.Insert(newTodo) >= 1)
                {
                    Todos.Insert(0, newTodo);
                }

                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    TodosCount += 1;
                    IsListEmpty = Todos?.Count < 1;
                    NewTodo.Title = string.Empty;
                    GlobalMethods.TrackEvent("Todo Added");


                    MessagingCenter.Instance.Send(newTodo, "Scroll");
                });

                if (AppState.IsLoggedIn && _connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await _manager
                    .CreateOrUpdate(newTodo, true)
                    .CatchAlert();
                }

            }
            catch (Exception e)
            {
                GlobalMethods.TrackError(e);
            }
        }

        public async Task AddStep()
        {
            try
            {
                if (string.IsNullOrEmpty(NewStepTitle)) 
                    return;

                var step = new Step
                {
                    TodoId = EditTodo.TodoId,
                    StepId = Guid.NewGuid(),
                    Title = NewStepTitle,
                    IsCompleted = false,
                    TaskId = EditTodo.Id
                };

                if (await _stepRepo.Insert(step) >= 1)
                {
                    EditTodo.Steps?.Add(step);
                }

                await _dispatcher.DispatchAsync(() =>
				{
                    NewStepTitle = string.Empty;
                });

                if (AppState.IsLoggedIn && _connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await _manager
                   .CreateOrUpdate(EditTodo, false)
                   .CatchAlert();
                }
            }
            catch (Exception e)
            {
                GlobalMethods.TrackError(e);
            }
        }

        [RelayCommand]
        public async Task CompleteTodo(Todo todo)
        {
            todo.IsCompleted = true;
            EditTodo = todo;
            TodosCount -= 1;

            PlayDing();

            await UpdateTodo();
        }

        [RelayCommand]
        public async Task UncompleteTodo(Todo todo)
        {
            // Mirror of CompleteTodo without the sound.
            todo.IsCompleted = false;
            EditTodo = todo;
            TodosCount += 1;
            await UpdateTodo();
        }

        public async Task UpdateTodo()
		{
			try
			{
				if (!string.IsNullOrEmpty(EditTodo?.Title))
				{
					var existingTodo = Todos.FirstOrDefault(x => x.TodoId == EditTodo?.TodoId);
					EditTodo.UpdatedAt = DateTime.Now;
					Todos.ReplaceOrAdd(existingTodo, EditTodo);

					if (EditTodo.Id != 0)
					{
						await _todoRepo.Update(EditTodo);
					}
				}

				if (AppState.IsLoggedIn && _connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					await _manager
				    .CreateOrUpdate(EditTodo, false);
				}
			}
			catch (Exception e)
			{
				GlobalMethods.TrackError(e);
			}
		}

        [RelayCommand]
        private async Task OpenTodo(Todo todo)
        {
            EditTodo = todo;
            await Application.Current.MainPage.Navigation.PushAsync(new TodosDetailPage(this));
        }

        [RelayCommand]
        public async Task<int> DeleteTodoAsync(Todo todo)
        {
            try
            {
                // Delete the task locally
                Todos.Remove(todo);

                if (!todo.IsCompleted)
                    TodosCount -= 1;
                IsListEmpty = Todos?.Count < 1;

                todo.IsDeleted = true;

                var storedTodo = await _todoRepo.Get(t => t.TodoId == todo.TodoId);
                storedTodo.IsDeleted = true;
                int retVal = await _todoRepo.Update(storedTodo);

                if (AppState.IsLoggedIn && _connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await _manager
                    .Delete(todo);
                }

                return retVal;
            }
            catch (Exception e)
            {
                GlobalMethods.TrackError(e);
            }
            return 0;
        }

        /// <summary>
        /// Plays the bundled ding sound; the stream and the player are disposed once playback
        /// finishes.
        /// </summary>
        public async Task PlayDing()
        {
            using var stream = await FileSystem.OpenAppPackageFileAsync("ding.mp3");
            using var player = _audioManager.CreateAsyncPlayer(stream);
            await player.PlayAsync(CancellationToken.None);
        }
        #endregion

        /// <summary>
        /// Returns an empty observable on every path; when signed out it empties the list and opens
        /// the welcome page.
        /// </summary>
        private async Task<IObservable<Unit>> Login()
		{
            try
            {
                if (AppState.IsLoggedIn)
                {
                    return Observable.Empty<Unit>();
                }

                Todos= [];
                await Application.Current.MainPage.Navigation.PushAsync(new WelcomePage());
			}
            catch (Exception e)
            {
                GlobalMethods.TrackError(e);
            }

            return Observable.Empty<Unit>();
        }

        /// <summary>
        /// Online only: server logout, then session invalidation, then local cleanup, each step
        /// starting after the previous one emits. Afterwards IsBusy is cleared and the welcome page
        /// opens. Offline, an alert is shown and nothing is cleared.
        /// </summary>
        private async Task<IObservable<Unit>> Logout()
        {
            try
            {
                if (_connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    MessagingCenter.Instance.Send(this, "HideBottomSheet");

                    await RestClient.Logout(_sessionService.Data.RefreshToken, _sessionService.Data.AccessToken)
                    .SelectMany(_ => _sessionService.InvalidateSession())
                    .SelectMany(_ => Observable.FromAsync(async () =>
                    {
                        // Local sign-out: resets the login flag and profile fields, clears cached
                        // data, removes the launch-date and username preferences, and resets the
                        // offline database.
                        AppState.IsLoggedIn = false;
                        UserDisplayName = string.Empty;
                        UserEmail = string.Empty;
                        DataRepoHelper.ClearCache();
                        global::Microsoft.Maui.Storage.Preferences.Remove(DeviceHelper.appLatestLaunchDate_key);
                        global::Microsoft.Maui.Storage.Preferences.Remove(KeyStrings.username_key);
                        await SQLiteDb.LocalDb.ResetOfflineCacheData();
                        Todos = [];
                        IsListEmpty = Todos?.Count < 1;
                    }))
                    .CatchAlert(_interactionHelper, (Exception ex) => true)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Finally(async () =>
                    {
                        ViewModel.IsBusy = false;

                        await _dispatcher.DispatchAsync(async () =>
						{
                            await Application.Current.MainPage.Navigation.PushAsync(new WelcomePage());
                        });

                    })
                    .Finally(() =>
                    {
                        IsBusy = false;
                        GlobalMethods.TrackEvent("Logged Out");
                    });
                }
                else
                {
                    _dispatcher.Dispatch(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("Log Out", "You are offline. Connect to the Internet and Try Again!", "Ok");
                        IsBusy = false;
                    });
                }
            }
            catch (Exception e)
            {
                GlobalMethods.TrackError(e);
            }

            return Observable.Empty<Unit>();
        }

        [RelayCommand]
        private void DeleteAccount()
        {
            // Asks the server to delete the account; on a true response while still online it
            // calls Logout, which clears local data and opens the welcome page.
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                RestClient
                .Post<bool>("users/me/delete", new DeleteAccountRequest())
                .CatchAlert(_interactionHelper, (Exception ex) =>
                {
                    GlobalMethods.TrackError(ex);

                    return true;
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Finally(() => IsBusy = false)
                .Subscribe(isDeleted =>
                {
                    if (isDeleted && _connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        GlobalMethods.TrackEvent(MessageStrings.ACCOUNTS_DELETED);
                        Logout();
                    }
                });
            }
            else
            {
                _dispatcher.DispatchAsync(async () =>
				{
                    await Application.Current.MainPage.DisplayAlert("Delete Account", "You are in Offline mode. Connect to Internet and Try Again!", "Ok");
                });
            }

        }

        /// <summary>
        /// Sets the icon every time. On the first launch of the day the greeting uses the user's
        /// name; otherwise it shows the part-of-day text.
        /// </summary>
        public void GetGreetingText()
        {
            try
            {
                DayTimeIcon = GetDayTimeIcon();

                if (DeviceHelper.IsFirstLaunchOfTheDay())
                {
                    // Uses the saved username and falls back to the session's name. Three or more
                    // words keep the first two: "Alex Sam Lee" gives "Hi, Alex Sam", while "Alex
                    // Lee" gives "Hi, Alex".
                    var fullName = global::Microsoft.Maui.Storage.Preferences.Get(KeyStrings.username_key, _sessionService.Data.UserInfo?.Name).Split(' ');

                    GreetingText = fullName.Length >= 3 ? "Hi, " + fullName[0] + " " + fullName[1] : "Hi, " + fullName[0];

                    return;
                }

                GreetingText = GetDayTimeName();
            }
            catch (Exception e)
            {
                GlobalMethods.TrackError(e);
            }
        }

		/// <summary>
		/// Maps the current time to a part-of-day greeting using boundaries from settings. The
		/// sleep range wraps past midnight: with the night boundary at 22:00 and the midnight
		/// boundary at 05:00, both 23:30 and 03:00 match it. If no range matches, the name greeting
		/// is returned.
		/// </summary>
		private string GetDayTimeName()
        {
            var now = DateTime.Now;

            if (now >= _settingsService.DaytimeMidnightBegin && now < _settingsService.DaytimeAfternoonBegin)
                return Greetings.DAYTIME_MORNING;

            if (now >= _settingsService.DaytimeAfternoonBegin && now < _settingsService.DaytimeEveningBegin)
                return Greetings.DAYTIME_AFTERNOON;

            if (now >= _settingsService.DaytimeEveningBegin && now < _settingsService.DaytimeNightBegin)
                return Greetings.DAYTIME_EVENING;

            if (now >= _settingsService.DaytimeNightBegin || now < _settingsService.DaytimeMidnightBegin)
                return Greetings.DAYTIME_SLEEP;

            var name = global::Microsoft.Maui.Storage.Preferences.Get(KeyStrings.username_key, _sessionService.Data.UserInfo?.Name).Split(' ');

            if (name.Length < 3)
                return "Hi, " + name[0];

            return "Hi, " + name[0] + " " + name[1];
        }

        /// <summary>
        /// Same ranges as GetDayTimeName, returning the icon for each part of the day, with the
        /// same name fallback.
        /// </summary>
        private string GetDayTimeIcon()
        {
            var now = DateTime.Now;

            if (now >= _settingsService.DaytimeMidnightBegin && now < _settingsService.DaytimeAfternoonBegin)
                return ConstantStrings.MorningIcon;

            if (now >= _settingsService.DaytimeAfternoonBegin && now < _settingsService.DaytimeEveningBegin)
                return ConstantStrings.NoonIcon;

            if (now >= _settingsService.DaytimeEveningBegin && now < _settingsService.DaytimeNightBegin)
                return ConstantStrings.EveningIcon;

            if (now >= _settingsService.DaytimeNightBegin || now < _settingsService.DaytimeMidnightBegin)
                return ConstantStrings.NightIcon;

            var name = global::Microsoft.Maui.Storage.Preferences.Get(KeyStrings.username_key, _sessionService.Data.UserInfo?.Name).Split(' ');

            if (name.Length < 3)
                return "Hi, " + name[0];

            return "Hi, " + name[0] + " " + name[1];
        }
    }
}
