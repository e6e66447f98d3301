/*
 * Auth endpoint shortcuts on ErrorHandledRestClient. Login and signup each post their DTO and
 * return the token response. Logout posts both tokens and turns the reply into Unit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Principal;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Models;
using TORLERO.Core.Rest;
using TORLERO.Core.Startup;
using Newtonsoft.Json;
using Splat;
using static System.Reactive.Disposables.Disposable;
using static System.Reactive.Linq.Observable;

namespace TORLERO.Core.Extensions;

public static class RestClientExtensions
{
    public static IObservable<LoginTokenResponse> Login(this ErrorHandledRestClient restClient,  LoginDto loginRequest)
    {
            // The path is relative, and the DTO is passed to Post as it is.
            return restClient.Post<LoginTokenResponse>("auth/login", loginRequest);
    }
    
    public static IObservable<LoginTokenResponse> SignupAndLogin(this ErrorHandledRestClient restClient,  SignupDto signupRequest)
    {
        return restClient.Post<LoginTokenResponse>("auth/signup", signupRequest);
    }
    
    public static IObservable<Unit> Logout(this ErrorHandledRestClient restClient, string refreshToken, string accessToken)
    {
        // The tokens go as two named RESTParam values. The string reply is discarded, so observers
        // get one Unit per reply and then completion.
        return restClient.Post<string>("auth/logout", new RESTParam("refreshToken", refreshToken),
            new RESTParam("accessToken", accessToken)).Select(_=>Unit.Default);
    }
    
}
