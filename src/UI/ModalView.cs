/*
 * Shared alert popup singleton. ShowAlert positions the panel, replaces the previous buttons with
 * clones of buttonPrototype, and fills in the title, the message, an optional image and an
 * optional don't-show toggle before showing the view. A tapped button's label is read, the view is
 * hidden, and then that label is passed to the delegate given to ShowAlert. A new ShowAlert
 * replaces the delegates and buttons of any alert still on screen. While ManageARModel.isARActive
 * is set, ShowAlert returns after positioning the panel and shows nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Models;

namespace WOK.UI
{
    public class ModalView : UIView
    {
        public static ModalView Instance;
        public AlertButtonTappedDelegate alertButtonDelegate;
        public AlertToggleTappedDelegate alertToggleDelegate;
        
        public TMP_Text title;
        public TMP_Text message;
        public Image image;
        
        public Toggle dontShowToggle;

        public Button buttonPrototype;
        public RectTransform panelRect;
        
        /// <summary>
        /// Clones created by the current alert; Clean destroys them before the next alert builds
        /// its own.
        /// </summary>
        private List<Button> buttons = new List<Button>();

        public delegate void AlertButtonTappedDelegate(string button);
        public delegate void AlertToggleTappedDelegate(bool isOn);

        public override void Awake()
        {
            base.Awake();
            // The prototype stays hidden and is used only as a template for the clones.
            buttonPrototype.gameObject.SetActive(false);
            Instance = this;
            // Depth +2 draws alerts above MainViewPingDetailsView, which uses +1.
            camera.depth += 2;
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
        
        public void ShowAlert(string title, string message, string[] buttonNames, 
            AlertButtonTappedDelegate alertButtonDelegate = null, string imageURL = null, bool showToggle = false, AlertToggleTappedDelegate alertToggleDelegate = null, bool isPositionChange = false )
        {
            // isPositionChange stretches the panel over its whole parent; otherwise the left edge
            // starts at 19.6% of the width, so on a 1080-wide parent it starts about 212 px from
            // the left.
            if(isPositionChange)
            {
                panelRect.anchorMin = new Vector2(0.0f, 0.0f);
                panelRect.anchorMax = new Vector2(1f, 1f);
                panelRect.anchoredPosition = new Vector2(0.0f, 0.0f);
            }
            else
            {
                panelRect.anchorMin = new Vector2(0.196f, 0.0f);
                panelRect.anchorMax = new Vector2(1f, 1f);
                panelRect.anchoredPosition = new Vector2(0.0f, 0.0f);
            }
            // Checked after the anchors change, so in AR the panel position is still updated, but
            // no alert shows and no delegate is stored.
            if(ManageARModel.isARActive) { return; }
            this.alertButtonDelegate = alertButtonDelegate;
            this.alertToggleDelegate = alertToggleDelegate;
            Clean();
            this.title.text = title;
            this.message.text = message;
            // The image stays hidden unless the download returns a texture, so a failed or absent
            // URL shows a text-only alert.
            image.gameObject.SetActive(false);
            dontShowToggle.transform.parent.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(imageURL))
            {
                ThumbnailsController.Instance.GetThumbnailImage(imageURL, delegate (Texture2D downloadedImage) {
                    if (downloadedImage != null)
                    {
                        Sprite sprite = Sprite.Create(downloadedImage, new Rect(0f, 0f, downloadedImage.width, downloadedImage.height), Vector2.zero);
                        image.sprite = sprite;
                        image.gameObject.SetActive(true);
                    }
                });
            }
            if (showToggle)
            {
                dontShowToggle.transform.parent.gameObject.SetActive(true);
                // Old listeners are removed, and isOn is reset before the new listener is added,
                // so the reset does not call the new delegate.
                dontShowToggle.onValueChanged.RemoveAllListeners();
                dontShowToggle.isOn = false;
                dontShowToggle.onValueChanged.AddListener(delegate (bool a) {
                    if (alertToggleDelegate != null) { alertToggleDelegate(dontShowToggle.isOn); }
                });
            }
            // Creates one clone per name, in array order, under the prototype's parent;
            // buttonNames must not be null, and an empty array gives an alert with no buttons.
            for (int i = 0; i < buttonNames.Length; i ++)
            {
                Button button = Instantiate(buttonPrototype);
                button.transform.SetParent(buttonPrototype.transform.parent, false);
                // This label is what ButtonTapped reads back, so the name shown is the value the
                // caller's delegate receives.
                button.GetComponentInChildren<TMP_Text>(true).text = buttonNames[i];
                button.gameObject.SetActive(true);
                buttons.Add(button);
            }
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }
        
        /// <summary>
        /// The optional callback runs after the view has been hidden.
        /// </summary>
        public void Hide(Action OnAnimationFinished = null)
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
            // The delegate is cleared before the callback runs, so an alert shown from it keeps its
            // own delegate.
            alertButtonDelegate = null;
            if (OnAnimationFinished != null) { OnAnimationFinished(); }
        }

        private void Clean()
        {
            foreach (Button button in buttons)
            {
                Destroy(button.gameObject);
            }
            // A new list replaces the old one after every clone has been destroyed.
            buttons = new List<Button>();
        }
        
        /// <summary>
        /// Takes a tapped clone and reads its label from the active text child.
        /// </summary>
        public void ButtonTapped(Button button)
        {
            string buttonText = button.GetComponentInChildren<TMP_Text>().text;
            // The text and the delegate are read before Hide so the callback gets them even as the
            // view closes.
            AlertButtonTappedDelegate tappedDelegate = alertButtonDelegate;
            Hide(delegate { if (tappedDelegate != null) { tappedDelegate(buttonText); } });
        }
    }
}
