// Stand-in for the Twitter kit (a sign-in service): log-in, e-mail request and tweet composer; setting TWITTER_USER names the user.
using System;
using System.IO;
using UnityEngine;

namespace TwitterKit.Unity
{
    public class TwitterSession
    {
        public long id;
        public string userName;
    }

    public class ApiError
    {
        public int code;
        public string message;
    }

    public static class Twitter
    {
        static bool initialized;
        public static TwitterSession Session { get; private set; }

        public static void AwakeInit() { }
        public static void Init() => initialized = true;

        /// <summary>
        /// The kit signs in through Twitter; here the user comes from TWITTER_USER, and the id is
        /// the absolute hash of that name.
        /// </summary>
        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            var user = Environment.GetEnvironmentVariable("TWITTER_USER");
            EngineHost.Later(() =>
            {
                if (!initialized || string.IsNullOrEmpty(user)) { failureCallback(new ApiError { code = 1, message = "Log in failed: no Twitter user" }); return; }
                Session = new TwitterSession { id = Math.Abs((long)user.GetHashCode()), userName = user };
                successCallback(Session);
            });
        }

        /// <summary>
        /// The kit asks Twitter for the account's address; here the address is built from the user
        /// name.
        /// </summary>
        public static void RequestEmail(TwitterSession session, Action<string> successCallback, Action<ApiError> failureCallback) =>
            EngineHost.Later(() =>
            {
                if (session == null) failureCallback(new ApiError { code = 2, message = "No session" });
                else successCallback(session.userName + "@example.com");
            });

        /// <summary>Refuses an image whose file does not exist, prints the tweet and answers a new tweet id.</summary>
        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags,
            Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            // The composer reads the image when it is opened.
            bool imageMissing = imageUri != null && !File.Exists(new Uri(imageUri).LocalPath);
            EngineHost.Later(() =>
            {
                if (session == null) { failureCallback(new ApiError { code = 2, message = "No session" }); return; }
                if (imageMissing) { failureCallback(new ApiError { code = 3, message = "Image not found: " + imageUri }); return; }
                Console.WriteLine("[twitter] @" + session.userName + " tweets: " + text + " " + string.Join(" ", hashtags) + (imageUri != null ? " [image " + imageUri + "]" : ""));
                successCallback(DateTime.UtcNow.Ticks.ToString());
            });
        }
    }
}
