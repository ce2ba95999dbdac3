// Stand-in for the Facebook SDK (Facebook.Unity): sign-in, share and Graph answers for one local account, no network;
// the session kept on the phone as the SDK keeps its access token (a file under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }
    public enum ShareDialogMode { AUTOMATIC, NATIVE, WEB, FEED }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IShareResult : IResult { string PostId { get; } }
    public interface IGraphResult : IResult { }

    internal class Result : ILoginResult, IShareResult, IGraphResult
    {
        public string Error { get; internal set; }
        public string RawResult { get; internal set; }
        public bool Cancelled { get; internal set; }
        public AccessToken AccessToken { get; internal set; }
        public string PostId { get; internal set; }
    }

    public class AccessToken
    {
        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }

        public static AccessToken CurrentAccessToken { get; set; }
        public string UserId { get; private set; }
        public string TokenString { get; private set; }
    }

    public static class Utilities
    {
        public static long TotalSeconds(this DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }

    public sealed class FB
    {
        static int posts;

        // The local account's user id.
        internal const string LocalUserId = "10000001";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static string TokenFile => Path.Combine(Application.persistentDataPath, "facebook_token");

        static void Log(string call)
        {
            Debug.Log("FB " + call);
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            Log("Init");
            NextFrame.Post(() =>
            {
                // Init restores the session kept on the phone.
                string id = File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;
                AccessToken.CurrentAccessToken = id == null ? null : new AccessToken(id, "local-token-" + id);
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() { Log("ActivateApp"); }

        /// <summary>
        /// No dialog is shown and sign-in never fails or is cancelled: the permissions are ignored
        /// and the fixed local account is always signed in, where the SDK asks the user.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Log("LogInWithReadPermissions");
            NextFrame.Post(() =>
            {
                var token = new AccessToken(LocalUserId, "local-token-" + LocalUserId);
                AccessToken.CurrentAccessToken = token;
                File.WriteAllText(TokenFile, token.UserId);
                callback?.Invoke(new Result { AccessToken = token, RawResult = "{\"user_id\":\"" + token.UserId + "\"}" });
            });
        }

        /// <summary>
        /// No dialog is shown here, and sharing always succeeds with a made-up post id.
        /// </summary>
        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Log("ShareLink " + contentURL);
            NextFrame.Post(() =>
            {
                string postId = LocalUserId + "_" + (++posts);
                callback?.Invoke(new Result { PostId = postId, RawResult = "{\"id\":\"" + postId + "\"}" });
            });
        }

        // Graph answers only the local account ("me" or its id).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            // The HTTP method is ignored, so POST and DELETE get the same answer as GET.
            Log("API " + query);
            string node = query.TrimStart('/').Split('?')[0];
            NextFrame.Post(() =>
            {
                var r = new Result();
                if (node == "me" || node == LocalUserId) r.RawResult = "{\"id\":\"" + LocalUserId + "\",\"name\":\"Local Player\"}";
                else r.Error = "Unsupported get request: " + node;
                callback?.Invoke(r);
            });
        }

        public sealed class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }
        }
    }
}
