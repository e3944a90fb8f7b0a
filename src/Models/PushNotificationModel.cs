/*
 * Connects the app to Firebase Cloud Messaging. Init hooks the message and token events and
 * OnDestroy unhooks them. Each incoming message is logged and kept as the last notification, and
 * its data payload is forwarded to OnDataMessageReceived. The token starts as a placeholder string
 * that Init overwrites with another placeholder, and holds a real token only once Firebase raises
 * TokenReceived. Topic subscription calls are gated on dependencyStatus and report their results
 * on Unity's main thread.
 */
using Firebase;
using Firebase.Extensions;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WOK.Models
{
    public class PushNotificationModel : MonoBehaviour, IModel
    {
        public Action<IDictionary<string, string>> OnDataMessageReceived;

        public FirebaseMessage LastNotification;
        private MessageReceivedEventArgs LastMessageEvent;

        public string FirebaseToken { get { return firebaseToken; } }

        /// <summary>
        /// Placeholder until OnTokenReceived stores the token delivered by Firebase.
        /// </summary>
        private string firebaseToken = "EDITOR";
        /// <summary>
        /// Topic calls go ahead only when this is Available; otherwise OnFailed receives the status
        /// name as its message.
        /// </summary>
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther; // default status

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            firebaseToken = "STANDALONE";
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;

            OnInitCompleted?.Invoke(this);
        }

        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Debug.Log("FCM received new message id: " + e.Message.MessageId);
            LastNotification = e.Message;
            // Stored before SerializeNotificationData runs, since that method returns an empty
            // string while LastMessageEvent is null.
            LastMessageEvent = e;

            Debug.Log(SerializeNotificationData(LastNotification));
            FirebaseNotification notification = e.Message.Notification;

            if (notification != null)
            {
                Debug.Log("Notification Title :" + notification.Title + " Body :" + notification.Body);
            }

            IDictionary<string, string> data = e.Message.Data;

            if (data != null)
            {
                Debug.Log("Message data received");
                foreach (var item in data)
                {
                    Debug.Log("Key: " + item.Key + ", Value: " + item.Value);
                }

                // Only messages with a data dictionary reach listeners; notification-only messages
                // are just logged.
                OnDataMessageReceived?.Invoke(data);
            }
            else
            {
                Debug.Log("Notification doesn't contain message data");
            }
        }

        public void SubscribeTopic(string topic, Action OnSuccess, Action<string> OnFailed)
        {
            if (dependencyStatus != DependencyStatus.Available)
            {
                OnFailed?.Invoke(dependencyStatus.ToString());
                return;
            }

            // ContinueWithOnMainThread runs the callback on Unity's main thread, so callers may
            // touch Unity objects in OnSuccess or OnFailed.
            FirebaseMessaging.SubscribeAsync(topic).ContinueWithOnMainThread(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    // A canceled task reports a fixed message naming the topic; a faulted one
                    // reports the innermost exception's message.
                    OnFailed?.Invoke(task.IsCanceled ? "Subscribe Topic canceled : " + topic : task.Exception.GetBaseException().Message);
                    return;
                }
                Debug.Log("Subscribe Topic : " + topic);
                OnSuccess?.Invoke();
            });
        }
        public void UnSubscribeTopic(string topic, Action OnSuccess, Action<string> OnFailed)
        {
            if (dependencyStatus != DependencyStatus.Available)
            {
                OnFailed?.Invoke(dependencyStatus.ToString());
                return;
            }

            FirebaseMessaging.UnsubscribeAsync(topic).ContinueWithOnMainThread(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    OnFailed?.Invoke(task.IsCanceled ? "Unsubscribe Topic canceled : " + topic : task.Exception.GetBaseException().Message);
                    return;
                }
                Debug.Log("Unsubscribe Topic : " + topic);
                OnSuccess?.Invoke();
            });
        }

        /// <summary>
        /// Builds one "key : value" line per field: the id, then title and body when a notification
        /// is present, then every data entry, each ending in a newline. Whatever message is passed,
        /// it returns an empty string until a first message has been received.
        /// </summary>
        public string SerializeNotificationData(FirebaseMessage message)
        {
            string info = "";
            if (LastMessageEvent != null)
            {
                info += "id : " + message.MessageId + "\n";

                var notification = message.Notification;
                if (notification != null)
                {
                    info += "title : " + notification.Title + "\n";
                    info += "body : " + notification.Body + "\n";
                }

                var data = message.Data;

                if (data != null)
                {
                    foreach (var item in data)
                    {
                        info += item.Key + " : " + item.Value + "\n";
                    }

                }
            }

            return info;
        }

        private void OnTokenReceived(object sender, TokenReceivedEventArgs args)
        {
            firebaseToken = args.Token;
            Debug.Log("Firebase token is " + firebaseToken);

            if (FirebaseApp.DefaultInstance != null)
            {
                Debug.Log("Firebase App ID is  " + FirebaseApp.DefaultInstance.Options.AppId);
                Debug.Log("Firebase project is " + FirebaseApp.DefaultInstance.Options.ProjectId);
            }
        }

        /// <summary>
        /// Detaches the handlers from the static Firebase events so a destroyed component is not
        /// called afterwards.
        /// </summary>
        void OnDestroy()
        {
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
        }
    }
}
