// Stand-in for the Firebase app, messaging and task extensions: the app never becomes available,
// and messaging raises its events only when the host raises them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class AppOptions
    {
        public string AppId { get; set; }
        public string ProjectId { get; set; }
    }

    public sealed class FirebaseApp
    {
        /// <summary>Always null: no app is ever created here.</summary>
        public static FirebaseApp DefaultInstance => null;
        public AppOptions Options { get; } = new AppOptions();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public string MessageId { get; set; }
        public FirebaseNotification Notification { get; set; }
        public IDictionary<string, string> Data { get; set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        public static Task SubscribeAsync(string topic) => Task.CompletedTask;
        public static Task UnsubscribeAsync(string topic) => Task.CompletedTask;

        /// <summary>The host's entry: delivers a message as the cloud service would, on the
        /// caller's thread (call it on the frame loop's thread).</summary>
        public static void RaiseMessageReceived(FirebaseMessage message) =>
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));

        /// <summary>The host's entry: hands out a registration token as the cloud service would.</summary>
        public static void RaiseTokenReceived(string token) =>
            TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation on the frame loop's thread once the task is done.</summary>
        public static void ContinueWithOnMainThread(this Task task, Action<Task> continuation) =>
            task.ContinueWith(t => FrameLoop.Post(() => continuation(t)), TaskContinuationOptions.ExecuteSynchronously);
    }
}
