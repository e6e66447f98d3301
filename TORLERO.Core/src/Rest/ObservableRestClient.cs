/*
 * Wraps a RestSharp client in Rx observables that make authenticated JSON calls against the
 * configured base URL. Execute waits for the session to be restored. ExecuteAsync then loads
 * client credentials if none are held, refreshes an expired access token, and sends through
 * HandledExecute, which retries after unauthorized and rate-limit errors. _Execute builds each
 * request from a mixed parameter array, adds client, bearer and signature headers, checks that the
 * host is reachable, and turns the response into a value or an error. Tokens and credentials are
 * mirrored from ISessionService and written back to it through two events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Text.RegularExpressions;
using RestSharp;
using TORLERO.Core.Models;
using Newtonsoft.Json;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using TORLERO.Core.Contracts;
using TORLERO.Core.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Splat;
using RestSharp.Authenticators;
using RestSharp.Serialization;
using System.Net;
using TORLERO.Core.Auth;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Extensions;
using TORLERO.Core.DTO.Request;
using Api.DTO.Requests;
using TORLERO.Core.Startup;
using TokenDto = TORLERO.Core.DTO.Request.TokenDto;

namespace TORLERO.Core.Rest
{
    public partial class ObservableRestClient : TORLERO.Core.Contracts.IRestClient
    {
        /// <summary>
        /// A single RestSharp client bound to BaseUrl; its URL is also the target of the
        /// reachability check in _Execute.
        /// </summary>
        private readonly RestClient _restClient;

        private readonly IAppState _appState;
        private readonly ISessionService _sessionService;
        private readonly IHostService _hostService;
        /// <summary>
        /// Regexes built from SignRequiredEndpoints at the first signing check, which happens after
        /// the constructor has merged in the configured patterns.
        /// </summary>
        private IEnumerable<Regex> compiledSignRequiredEndpoints;

        /// <summary>
        /// These values can only be written from outside and are read by every request. The
        /// constructor keeps them in step with the session service, and token refresh and
        /// credential loading overwrite them.
        /// </summary>
        public string ClientId { private get; set; }
        public string ClientSecret { private get; set; }
        public string AccessToken { private get; set; }
        public DateTime AccessTokenExpiresOn { private get; set; }
        public string RefreshToken { private get; set; }

        public event EventHandler<ClientCredentialsDto> NewClientCredentialsAvailable;

        public event EventHandler<AccessTokenDto> NewAccessTokenAvailable;

        /// <summary>
        /// Defaults; each is replaced only by a non-empty configured value.
        /// </summary>
        private readonly string ClientCredentialsEndpoint = "auth/client/credentials";
        private readonly string RefreshTokenEndpoint = "auth/token/refresh";
        /// <summary>
        /// A * matches any remaining text in the path; see _signRequired.
        /// </summary>
        private readonly string[] SignRequiredEndpoints = ["auth/logout", "auth/login/*", "auth/token/refresh"];

        public ObservableRestClient(IOptions<RestClientOptions> options, IAppState appState, ISessionService sessionService, IHostService hostService)
        {
            _hostService = hostService;
            _appState = appState;
            _sessionService = sessionService;

            if (!string.IsNullOrEmpty(options.Value.ClientCredentialsEndpoint))
            {
                ClientCredentialsEndpoint = options.Value.ClientCredentialsEndpoint;
            }

            if (!string.IsNullOrEmpty(options.Value.RefreshTokenEndpoint))
            {
                RefreshTokenEndpoint = options.Value.RefreshTokenEndpoint;
            }

            if (options.Value.SignRequiredEndpoints != null)
            {
                // Configured patterns are appended rather than substituted, so the three defaults
                // are always signed.
                SignRequiredEndpoints = [..SignRequiredEndpoints, ..options.Value.SignRequiredEndpoints];
            }

            _restClient = new RestClient(options.Value.BaseUrl);

            // WhenAnyValue emits the current Data at once and again on each change. A null session
            // clears both tokens and resets the expiry to DateTime.MinValue.
            _sessionService.WhenAnyValue(x => x.Data)
                .Do(data => AccessToken = data?.AccessToken)
                .Do(data => AccessTokenExpiresOn = data?.AccessTokenExpiresOn ?? default)
                .Do(data => RefreshToken = data?.RefreshToken)
                .Subscribe();

            // Null credentials are skipped, so clearing them in the session leaves the last
            // ClientId and ClientSecret in place.
            _sessionService.WhenAnyValue(x => x.ClientCredentials)
                .Where(client => client is not null)
                .Do(client => ClientId = client!.Id)
                .Do(client => ClientSecret = client!.Secret)
                .Subscribe();

            // Persisting runs in its own subscription, apart from the request chain, so a failure
            // to store credentials or tokens does not fail the request that fetched them.
            NewClientCredentialsAvailable += (object sender, ClientCredentialsDto e) =>
            {
                sessionService.SetClientCredentials(e)
                    .CatchLogged()
                    .Subscribe();
            };

            NewAccessTokenAvailable += (object sender, AccessTokenDto e) =>
            {
                // Combines the new access token and expiry with the refresh token and user info
                // already held in the session.
                sessionService.SetSession(new SessionData(e.Token, sessionService.Data.RefreshToken, e.ExpiresOn, sessionService.Data.UserInfo))
                    .CatchLogged()
                    .Subscribe();
            };
        }

        /// <summary>
        /// Nothing runs until subscription. The session is restored first, and the work is
        /// subscribed on the task pool scheduler.
        /// </summary>
        public IObservable<T> Execute<T>(HttpMethod method, string apiPath, params object[] parameters) =>
            _sessionService.EnsureRestored().SelectMany(_ =>
            {
                return ExecuteAsync<T>(method, apiPath, parameters);
            }).SubscribeOn(RxApp.TaskpoolScheduler);

        private IObservable<Unit> ReloadAccessToken()
        {
            // Without both tokens there is nothing to refresh with, so the caller must log in
            // again.
            if (RefreshToken == null || AccessToken == null)
            {
                return Observable.Throw<Unit>(new LoginRequiredException());
            }

            // The refresh call starts at retry 0 and, as HandledExecute shows, is never itself
            // refreshed after an unauthorized reply.
            return HandledExecute<AccessTokenDto>(HttpMethod.Post, RefreshTokenEndpoint, 0, new TokenDto
            {
                AccessToken = AccessToken,
                RefreshToken = RefreshToken
            }).Do(newToken =>
            {
                AccessToken = newToken.Token;
                AccessTokenExpiresOn = newToken.ExpiresOn;
                NewAccessTokenAvailable?.Invoke(this, newToken);
            }).Catch<AccessTokenDto, RequestValidationException>(ex =>
            {
                // A validation failure means the refresh token was refused, so both tokens are
                // dropped and the error surfaces as LoginRequiredException.
                RefreshToken = null;
                AccessToken = null;

                return Observable.Throw<AccessTokenDto>(new LoginRequiredException());
            }).Select(_ => Unit.Default);
        }

        private IObservable<Unit> LoadClientCredentials()
        {
            // The current client info is read when this observable is built and is posted as the
            // JSON body.
            var clientInfo = CoreApp.Instance.CurrentClient;

            return HandledExecute<ClientCredentialsDto>(HttpMethod.Post, ClientCredentialsEndpoint, 0, clientInfo).Do(credentials =>
            {
                ClientId = credentials.Id;
                ClientSecret = credentials.Secret;
                NewClientCredentialsAvailable?.Invoke(this, credentials);
            })
            .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Three steps run in order: load credentials if either part is missing, refresh the token
        /// if it has expired, then send the request.
        /// </summary>
        private IObservable<T> ExecuteAsync<T>(HttpMethod method, string apiPath, object[] parameters)
        {
            // Observable.If tests each condition at subscription, but LoadClientCredentials and
            // ReloadAccessToken are called when each step is assembled and are subscribed only if
            // the condition holds. Expiry is compared in UTC, so a token that expired one second
            // ago is refreshed before sending.
            return Observable.If(() => string.IsNullOrEmpty(ClientId) || string.IsNullOrEmpty(ClientSecret), LoadClientCredentials(), Observable.Return(Unit.Default))
                .SelectMany(_ => Observable.If(() => RefreshToken != null && AccessToken != null && AccessTokenExpiresOn.ToUniversalTime() < DateTime.UtcNow, ReloadAccessToken(), Observable.Return(Unit.Default)))
                .SelectMany(_ => HandledExecute<T>(method, apiPath, 0, parameters))
                .Catch<T, SignatureInvalidException>(_ =>
                {
                    // A rejected signature triggers one credential reload and a single resend; a
                    // second signature error is passed on to the subscriber.
                    return LoadClientCredentials().SelectMany(_ => HandledExecute<T>(method, apiPath, 0, parameters));
                });
        }

        /// <summary>
        /// retryAttempt counts resends and is shared by unauthorized and rate-limit retries.
        /// Attempts 0, 1 and 2 may each resend with the count plus one, so at most four sends
        /// happen before the error is passed on.
        /// </summary>
        private IObservable<T> HandledExecute<T>(HttpMethod method, string apiPath, int retryAttempt, params object[] parameters)
        {
            return _Execute<T>(method, apiPath, parameters).Catch<T, UnauthorizedRequestException>(ex => {
                // retry 3 times; a refused refresh is not itself refreshed
                if (retryAttempt < 3 && apiPath != RefreshTokenEndpoint)
                {
                    return ReloadAccessToken().SelectMany(_ =>
                    {
                        return HandledExecute<T>(method, apiPath, retryAttempt + 1, parameters);
                    });
                }
                else
                {
                    return Observable.Throw<T>(ex);
                }
            }).Catch<T, TooManyRequestException>(ex =>
            {
                // retry 3 times
                if (retryAttempt < 3)
                {
                    // With RetryAfter at 2.5 seconds, the cast truncates to 2 and one is added,
                    // giving a 3-second wait. Without RetryAfter the wait is 30 seconds.
                    var seconds = 10;
                    // get seconds from retry
                    if (ex != null)
                    {
                        if (ex.RetryAfter != null)
                        {
                            seconds = ((int)ex.RetryAfter.Value.TotalSeconds) + 1;
                        }
                        else
                        {
                            seconds = 30;
                        }
                    }

                    // DelaySubscription holds back the resend itself, so no request goes out until
                    // the wait has passed.
                    return HandledExecute<T>(method, apiPath, retryAttempt + 1, parameters)
                        .DelaySubscription(TimeSpan.FromSeconds(seconds));
                }
                else
                {
                    return Observable.Throw<T>(ex);
                }
            });
        }

        /// <summary>
        /// Returns true when the formatted path fully matches any pattern. The patterns are
        /// anchored, so "auth/logout/x" does not match "auth/logout".
        /// </summary>
        private bool _signRequired(string apiPath)
        {
            if (compiledSignRequiredEndpoints == null)
            {
                compiledSignRequiredEndpoints = SignRequiredEndpoints.Select(p => new Regex($"^{Regex.Escape(p).Replace(@"\*", ".*")}$"));
            }

            return compiledSignRequiredEndpoints.Any(regex => regex.IsMatch(apiPath));
        }

        /// <summary>
        /// Maps GET, POST, PUT and DELETE to RestSharp's enum; any other verb, such as PATCH, is
        /// sent as GET.
        /// </summary>
        private Method _getMethod(System.Net.Http.HttpMethod method)
        {
            if (method == System.Net.Http.HttpMethod.Get)
            {
                return Method.GET;
            }
            else if (method == System.Net.Http.HttpMethod.Post)
            {
                return Method.POST;
            }
            else if (method == System.Net.Http.HttpMethod.Put)
            {
                return Method.PUT;
            }
            else if (method == System.Net.Http.HttpMethod.Delete)
            {
                return Method.DELETE;
            }

            // defaults to GET
            return Method.GET;
        }

        /// <summary>
        /// The observable is cold: each subscription builds and sends the request, then emits one
        /// value followed by completion, or a single error.
        /// </summary>
        public IObservable<T> _Execute<T>(HttpMethod method, string apiPath, object[] parameters)
        {
            return Observable.Create<T>(observer =>
            {
                // Returned when the host check fails; otherwise it is disposed together with the
                // request handle.
                var disposer = new SerialDisposable();

                var requestParams = new Dictionary<string, string>();
                var requestBody = "";
                // Strings and numbers fill the path placeholders in order, so "items/{0}/tags/{1}"
                // with 5 and "red" becomes "items/5/tags/red". The formatted path is then used for
                // the request, the signing check and the signature.
                var segments = parameters.Where(param => param is string || param is Int32 || param is Int64 || param is float || param is double).ToArray();

                apiPath = string.Format(apiPath, segments);

                var request = new RestRequest(apiPath, _getMethod(method));

                request.AddHeader("Accept", "application/json");

                // Each RESTParam becomes a query parameter.
                var queryParams = parameters
                    .Where(param => param is RESTParam)
                    .Select(p => p as RESTParam)
                    .ToArray();
                // Anything that is neither a path segment nor a query parameter is body content,
                // so only one file, form field or plain object may be passed.
                var bodyParams = parameters.Where(param => !segments.Contains(param) && !queryParams.Contains(param)).ToArray();
                if (bodyParams.Count() > 1)
                {
                    throw new InvalidProgramException("there cannot be two request body parameters");
                }

                // GET and DELETE requests take only path segments and query parameters.
                if (method == HttpMethod.Get || method == HttpMethod.Delete)
                {
                    if (bodyParams.Count() > 0)
                    {
                        throw new InvalidProgramException("request body not supported for get and delete request type");
                    }
                }

                if (queryParams.Count() > 0)
                {
                    // The same key/value pairs feed the signature; a duplicate key makes
                    // ToDictionary throw.
                    requestParams = queryParams.ToDictionary(p => p.Key, p => p.Value?.ToString());
                    foreach (var queryParam in queryParams)
                    {
                        request.AddQueryParameter(queryParam.Key, queryParam.Value?.ToString());
                    }
                }

                // A single object that is not a FileParam or a BodyParam is serialized as the JSON
                // body. It is also the only body text included in the signature.
                if (bodyParams.Count() == 1
                    && !(bodyParams.First() is FileParam)
                    && !(bodyParams.First() is BodyParam))
                {
                    requestBody = JsonConvert.SerializeObject(bodyParams.First());
                    request.AddParameter("application/json", requestBody, ParameterType.RequestBody);
                }
                else
                {
                    // A FileParam switches the request to multipart form data and attaches the
                    // file from its path; a BodyParam is added as a form field.
                    foreach (var rawParam in bodyParams)
                    {
                        var fileParam = rawParam as FileParam;
                        if (fileParam != null)
                        {
                            request.AlwaysMultipartFormData = true;
                            request.AddFile(fileParam.Key, fileParam.Path);
                        }

                        var param = rawParam as BodyParam;
                        if (param != null)
                        {
                            request.AddParameter(param.Key, param.Value);
                        }
                    }
                }

                // The client id and bearer headers are added whenever their values are set,
                // whether or not the path is signed.
                if (ClientId != null)
                {
                    request.AddHeader(AuthSignature.CLIENT_ID_HEADER_KEY, ClientId);
                }

                if (AccessToken != null)
                {
                    request.AddHeader("Authorization", $"Bearer {AccessToken}");
                }

                // The signature covers the formatted path, the query pairs, the JSON body text, a
                // fresh nonce, and the client id and secret. The nonce and the signature are sent
                // as headers.
                if (_signRequired(apiPath))
                {
                    // generate nonce
                    var nonce = AuthSignature.GenerateNonce().ToString();
                    var signature = AuthSignature.CreateSignature(apiPath, requestParams, requestBody, nonce, ClientId, ClientSecret);

                    request.AddHeader(AuthSignature.REQUEST_NONCE_HEADER_KEY, nonce);
                    request.AddHeader(AuthSignature.CLIENT_SIGNATURE_HEADER_KEY, signature);
                }

                // Reachability is checked before every send, and OfflineMode is set in both
                // branches, so app state follows the latest result.
                if (!_hostService.IsHostReachable(_restClient.BaseUrl.ToString()))
                {
                    _appState.OfflineMode = true;

                    observer.OnError(new ServerConnectionException("Please connect to the internet to continue, make sure mobile data is switched on or you are connected to Wifi"));

                    // The error has already been raised, so no request is sent.
                    return disposer;
                } else
                {
                    _appState.OfflineMode = false;
                }

                RestRequestAsyncHandle? asyncHandle = null;

                try
                {                    
                    // The callback turns each response into either the exception from
                    // ConvertRestResponseToException or a value.
                    asyncHandle = _restClient.ExecuteAsync(request, (RestSharp.IRestResponse restResponse, RestRequestAsyncHandle handle) =>
                    {
                        var exception = ConvertRestResponseToException(restResponse);
                        if (exception != null)
                        {
                            observer.OnError(exception);
                        } else
                        {
                            try
                            {
                                // For string results the raw body is returned without JSON
                                // parsing.
                                if (typeof(T) == typeof(string))
                                {
                                    observer.OnNext((T)(object)restResponse.Content);
                                }
                                else
                                {
                                    var obj = JsonConvert.DeserializeObject<T>(restResponse.Content);

                                    observer.OnNext(obj);
                                }

                                observer.OnCompleted();
                            }
                            catch (Exception e)
                            {
                                // Deserialization failures reach the subscriber as errors rather
                                // than escaping the callback.
                                observer.OnError(e);
                            }
                        }
                    });
                } catch (System.Net.Http.HttpRequestException exception)
                {
                    // An HttpRequestException thrown while starting the call is wrapped in a
                    // ServerConnectionException that carries the original.
                    observer.OnError(new ServerConnectionException(exception.Message, exception));
                }                    

                // Disposing aborts an in-flight request through its handle.
                return Disposable.Create(() =>
                {
                    asyncHandle?.Abort();
                    disposer.Dispose();
                });
            });
        }
    }

    /// <summary>
    /// Values bound from configuration; empty endpoint settings fall back to the client's defaults.
    /// </summary>
    public class RestClientOptions
    {
        public string BaseUrl { get; set; }

        public string ClientCredentialsEndpoint { get; set; }

        public string RefreshTokenEndpoint { get; set; }

        public string[] SignRequiredEndpoints { get; set; }
    }

    /// <summary>
    /// Binds the "Api" configuration section onto RestClientOptions; keys missing from that section
    /// leave the matching properties unset.
    /// </summary>
    public class RestClientSetup : IConfigureOptions<RestClientOptions>
    {
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;

        private const string SectionName = "Api";

        public RestClientSetup(Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void Configure(RestClientOptions options)
        {
            var section = _configuration.GetSection(SectionName);

            section.Bind(options);
        }
    }
}
