// Stand-in for the Facebook SDK (Facebook.Unity): a local test user logs in only when a setting allows it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }
    }

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    /// <summary>
    /// Login succeeds as the local test user (FACEBOOK_TEST_USER_ID, default "fb-local-user") only
    /// when FACEBOOK_LOGIN_ALLOWED is "1" or a test allowed it; otherwise it is cancelled. A profile
    /// picture query answers a blank texture. Callbacks run on the next loop step.
    /// </summary>
    public static class FB
    {
        private static bool loginAllowedForTests;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void SetLoginAllowedForTests(bool allowed)
        {
            loginAllowedForTests = allowed;
        }

        public static void Init(Action onInitComplete)
        {
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// The permissions are ignored here; the real SDK asks the user to grant them in its login
        /// dialog.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            EngineLoop.Post(() =>
            {
                FacebookResult result = new FacebookResult();
                if (!IsInitialized)
                {
                    result.Error = "FB.Init has not completed";
                }
                else if (loginAllowedForTests || Environment.GetEnvironmentVariable("FACEBOOK_LOGIN_ALLOWED") == "1")
                {
                    string userId = Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER_ID");
                    AccessToken.CurrentAccessToken = new AccessToken(string.IsNullOrEmpty(userId) ? "fb-local-user" : userId);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                    result.RawResult = "{\"user_id\":\"" + result.AccessToken.UserId + "\"}";
                }
                else
                {
                    result.Cancelled = true;
                    result.RawResult = "{\"cancelled\":true}";
                }
                callback?.Invoke(result);
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Only a query containing "/picture" answers, with a blank 128x128 texture, and the method
        /// argument is ignored; any other query gets an Error, where the real FB.API sends the
        /// request to the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            EngineLoop.Post(() =>
            {
                FacebookResult result = new FacebookResult();
                if (query != null && query.Contains("/picture"))
                {
                    result.Texture = new Texture2D(128, 128);
                }
                else
                {
                    result.Error = "graph query not available: " + query;
                }
                callback?.Invoke(result);
            });
        }
    }

    internal class FacebookResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; } = string.Empty;
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
    }
}
