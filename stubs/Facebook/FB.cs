// Stand-in for the Facebook SDK (Facebook.Unity): initializes, but never signs in; login and app requests answer with an error on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult { }

    public class AccessToken
    {
        public string TokenString { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        static FB() { EngineHost.Resetting += () => IsInitialized = false; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            SdkAnswers.Later(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// In this stub, login never opens a dialog and always ends as a cancelled login with no
        /// token, where the SDK shows its login dialog to the user.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { Fail(callback); }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Fail(callback);
        }

        // A login is cancelled by the user; the other calls need a signed-in user.
        static void Fail<T>(FacebookDelegate<T> callback) where T : IResult
        {
            if (callback == null) return;
            bool login = typeof(T) == typeof(ILoginResult);
            var result = new Result(login ? "User cancelled login" : "An active access token must be used to query information about the current user.", login);
            SdkAnswers.Later(() => callback((T)(object)result));
        }

        class Result : ILoginResult, IAppRequestResult
        {
            public Result(string error, bool cancelled) { Error = error; Cancelled = cancelled; }
            public string Error { get; private set; }
            public bool Cancelled { get; private set; }
            public AccessToken AccessToken { get { return null; } }
        }
    }
}
