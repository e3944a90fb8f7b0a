/*
 * Shows one brick's details in a popup singleton. DisplayItem fills the texts, loads the occasion
 * and brick images through ThumbnailsController, stores the caller's button delegate and makes the
 * view visible. Next reports "Next" to that delegate, then asks through OpenPingModalView how to
 * attach the ping; choosing Ping to Wall completes the open brick via BricksController and hides
 * the view. Cancel reports "Cancel" and hides. Instance is set in Awake, so it is null for callers
 * that run before this view's Awake.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Data;
using WOK.Models;
using WOK.Controllers;

namespace WOK.UI
{
    public class MainViewPingDetailsView : UIView
    {
        public static MainViewPingDetailsView Instance;

        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        
        [Header("UI")]
        [SerializeField] private TMP_Text brickIdText;
        [SerializeField] private TMP_Text sendByNameText;
        [SerializeField] private TMP_Text sendToNameText;
        [SerializeField] private TMP_Text ocassionText;
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private Image brickPic;
        [SerializeField] private Sprite defaultbrickPic;
        [SerializeField] private Image occasionPic;
        [SerializeField] private ScrollRect messageScrollRect;
        [SerializeField] private GameObject sendToObject;
        
        /// <summary>
        /// Replaced on each DisplayItem; both buttons call it before doing their own work, so the
        /// caller hears "Next" before the attach dialog opens.
        /// </summary>
        public AlertButtonTappedDelegate alertButtonDelegate;
        public delegate void AlertButtonTappedDelegate(string button);
        
        public override void Awake()
        {
            base.Awake();
            Instance = this;
            // Raising the depth by 1 draws this view above base views; ModalView raises by 2, so
            // its alerts draw above this popup.
            camera.depth += 1;
            // Runs the full hide sequence so the view starts hidden until DisplayItem is called.
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
                
        public void DisplayItem(BrickData itemData, AlertButtonTappedDelegate alertButtonDelegate)
        {
            this.alertButtonDelegate = alertButtonDelegate;
            // Assigns the occasion sprite asynchronously, to the item and to occasionPic, so a slow
            // download still shows.
            ThumbnailsController.Instance.GetThumbnailImage(itemData.IconUrl, delegate (Texture2D image) {
                if (image == null) { return; }
                Sprite sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
                itemData.OccasionImage = sprite;
                occasionPic.sprite = sprite;
            });
            // The code is wrapped in rich-text colour tags, so code 1042 displays as "Ping #1042"
            // in two colours.
            brickIdText.text = $"<color=#CA387D>Ping </color><color=#717171>#{itemData.Code}</color>";
            sendByNameText.text = itemData.SenderName;
            sendToNameText.text = itemData.ReceiverName;
            // The recipient row is hidden for a ping to oneself; with either id missing it shows.
            if (!string.IsNullOrEmpty(itemData.SenderId) && !string.IsNullOrEmpty(itemData.ReceiverId))
            {
                bool isSelf = itemData.SenderId.Equals(itemData.ReceiverId);
                sendToObject.SetActive(!isSelf);
            }
            else
            {
                sendToObject.SetActive(true);
            }
            ocassionText.text = itemData.Occasion;
            messageText.text = "<b><size=36>Message :</size></b> " + itemData.Message;
            // If the download callback above has already run, it set OccasionImage and this line
            // keeps that sprite; otherwise the callback overwrites this one when it finishes.
            occasionPic.sprite = itemData.OccasionImage;
            ThumbnailsController.Instance.GetThumbnailImage(itemData.Image, delegate (Texture2D image) {
                if (image != null)
                {
                    Sprite sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
                    brickPic.sprite = sprite;
                }
                else
                {
                    // A failed brick image falls back to defaultbrickPic, whereas a failed
                    // occasion image leaves the previous sprite in place.
                    brickPic.sprite = defaultbrickPic;
                }
            });
            // Resets the message scrollbar so each brick opens at the same scroll position.
            messageScrollRect.verticalScrollbar.value = 1;
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }
        
        public void NextButtonTapped()
        {
            if (alertButtonDelegate != null) { alertButtonDelegate("Next"); }
            // The dialog's callback also carries a privacy flag; only "Ping to Wall" acts, and any
            // other button leaves this view open.
            OpenPingModalView.Instance.ShowAlert("Attach to Wall", "How would you like your Ping to be viewed?", new string[] {"Ping to Wall"}, delegate (string buttonName , bool isPrivate) {
                if (buttonName == "Ping to Wall")
                {
                    LoadingView.Instance.Show();
                    // The privacy choice from the dialog is passed on as the completion's first
                    // argument.
                    BricksController.CompleteOpenBrick(isPrivate, delegate {
                        LoadingView.Instance.Hide();
                        Hide();
                    }, delegate (string error) {
                        LoadingView.Instance.Hide();
                        // The view is hidden on failure too, and the error shows.
                        Hide();
                        Debug.Log(error);
                        ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                    });
                }
            });
        }
        
        public void CancelButtonTapped()
        {
            if (alertButtonDelegate != null) { alertButtonDelegate("Cancel"); }
            Hide();
        }

        /// <summary>
        /// Mirrors the show sequence in reverse order: will-disappear, invisible, disappeared.
        /// </summary>
        public void Hide()
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
    }
}
