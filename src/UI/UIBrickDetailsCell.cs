/*
 * Shows one brick's details as a cell in a fancy grid. UpdateContent resets the picture and fills
 * the texts, counts, toggle and button visibility from the BrickData. It also asks
 * ThumbnailsController for two images, and their callbacks check that the cell still shows the
 * same item. Button listeners are set once in Initialize and pass the current item's Id to
 * callbacks on the shared BrickDetailsContext; the share button copies a link to the clipboard
 * instead. UpdatePosition adds a depth offset so the cell nearest the middle of the scroll stands
 * forward.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UIBrickDetailsCell : FancyGridViewCell<BrickData, BrickDetailsContext>
    {
        /// <summary>
        /// Holds the item the cell shows now; each UpdateContent replaces it. Button listeners and
        /// thumbnail callbacks read this field, so they act on the item held at click or load time,
        /// not the one held when they were registered.
        /// </summary>
        private BrickData itemData;
        [Header("UI")]
        [SerializeField] private TMP_Text brickIdText;
        [SerializeField] private TMP_Text sendByNameText;
        [SerializeField] private TMP_Text sendToNameText;
        [SerializeField] private TMP_Text ocassionText;
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private TMP_Text likeCountText;
        [SerializeField] private TMP_Text smileyCountText;
        [SerializeField] private TMP_Text loveCountText;
        [SerializeField] private Image brickPic;
        [SerializeField] private Sprite defaultbrickPic;
        [SerializeField] private Image occasionPic;
        [SerializeField] private Toggle isApprovedToggle;
        [SerializeField] private ScrollRect messageScrollRect;
        [SerializeField] private GameObject sendToObject;
        [SerializeField] private UIReactionPopup uiReactionPopup;

        [Header("Buttons")]
        [SerializeField] private Button viewOnWallButton;
        [SerializeField] private Button reportButton;
        [SerializeField] private Button likeEmojiButton;
        [SerializeField] private Button cheerEmojiButton;
        [SerializeField] private Button loveEmojiButton;
        [SerializeField] private Button shareButton;

        /// <summary>
        /// The listeners read the itemData field rather than capturing an item, so a recycled cell
        /// keeps the same listeners across UpdateContent calls.
        /// </summary>
        public override void Initialize()
        {
            viewOnWallButton.onClick.AddListener(() => Context.OnViewOnWallClicked?.Invoke(itemData.Id));
            reportButton.onClick.AddListener(() => Context.OnReportClicked?.Invoke(itemData.Id));
            likeEmojiButton.onClick.AddListener(() => Context.OnLikeClicked?.Invoke(itemData.Id));
            cheerEmojiButton.onClick.AddListener(() => Context.OnCheerClicked?.Invoke(itemData.Id));
            loveEmojiButton.onClick.AddListener(() => Context.OnLoveClicked?.Invoke(itemData.Id));
            shareButton.onClick.AddListener(() =>
            {
                // The link is the deep-link base followed by a pingcode query; for example, code
                // 42 gives the base plus ?pingcode=42.
                string shareLink = Constant.DeepLinkURL + "?pingcode=" + itemData.Code;
                Debug.Log(shareLink);
                string shareMsg = "Your Ping is on the Wall - now let everyone see it! Click the link to share your message, spread smiles, and inspire others. Small acts, big impact! \n\n " + shareLink;
                // The system clipboard receives the link itself.
                GUIUtility.systemCopyBuffer = shareLink;

                ModalView.Instance.ShowAlert("URL copied", "The sharing URL is now copied in your clipboard", new string[]{ "Ok" },null,null, false, null, false);
               
            });

        }

        public override void UpdateContent(BrickData itemData)
        {
            // Resetting first keeps a recycled cell from showing the previous item's picture while
            // the new one loads.
            brickPic.sprite = defaultbrickPic;
            this.itemData = itemData;
            DisplayItem();
        }

        void DisplayItem()
        {
            // The loaded icon is stored on the item it was asked for, and shown while the cell
            // still shows that item.
            BrickData item = itemData;
            ThumbnailsController.Instance.GetThumbnailImage(itemData.IconUrl, (image) =>
            {
                if (image == null)
                {
                    return;
                }
                // A zero pivot puts the sprite's origin at its bottom-left corner.
                Sprite occasionSprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), Vector2.zero);
                item.OccasionImage = occasionSprite;
                if (itemData == item) { occasionPic.sprite = occasionSprite; }
            });
            // Rich-text tags colour the word Ping and the code separately, e.g. code 42 shows as
            // Ping #42 in two colours.
            brickIdText.text = "<color=#CA387D>Ping </color><color=#717171>#" + itemData.Code + "</color>";
            sendByNameText.text = itemData.SenderName;
            sendToNameText.text = itemData.ReceiverName;
            // The receiver row is hidden only when both ids are present and equal; if either id is
            // empty, it shows.
            if (!string.IsNullOrEmpty(itemData.SenderId) && !string.IsNullOrEmpty(itemData.ReceiverId))
            {
                bool isSameUserId = itemData.SenderId.Equals(itemData.ReceiverId);
                sendToObject.SetActive(!isSameUserId);
            }
            else
            {
                sendToObject.SetActive(true);
            }
            ocassionText.text = itemData.Occasion;
            messageText.text = "<b><size=20>Message :</size></b> " + itemData.Message;
            likeCountText.text = itemData.TotalLikes.ToString();
            smileyCountText.text = itemData.TotalCheers.ToString();
            loveCountText.text = itemData.TotalLoves.ToString();
            // Uses the icon stored on the item by the callback above; it stays as the item holds
            // it until a load for that item has finished.
            occasionPic.sprite = itemData.OccasionImage;
            // The toggle reflects IsPrivate, and only the item's owner sees it and the share
            // button.
            isApprovedToggle.isOn = itemData.IsPrivate;
            isApprovedToggle.gameObject.SetActive(itemData.IsOwner);
            shareButton.gameObject.SetActive(itemData.IsOwner);
            // A late result for an item the cell no longer shows is dropped.
            ThumbnailsController.Instance.GetThumbnailImage(itemData.Image, (image) =>
            {
                if (itemData != item) { return; }
                if (image != null)
                {
                    Sprite brickSprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), Vector2.zero);
                    brickPic.sprite = brickSprite;
                }
                else
                {
                    // A failed load falls back to the default picture.
                    brickPic.sprite = defaultbrickPic;
                }
               
            });

            // Unapproved bricks hide the wall, report and all three reaction buttons.
            var isApproved = itemData.IsApproved;
            viewOnWallButton.gameObject.SetActive(isApproved);
            reportButton.gameObject.SetActive(isApproved);
            likeEmojiButton.gameObject.SetActive(isApproved);
            loveEmojiButton.gameObject.SetActive(isApproved);
            cheerEmojiButton.gameObject.SetActive(isApproved);
            // A vertical scrollbar value of 1 is its top, so each message starts scrolled to its
            // beginning.
            messageScrollRect.verticalScrollbar.value = 1;

            uiReactionPopup.Init();
           
        }

        public void OnSetBrickVisibilityStatus()
        {
            // Passes the shown item's Id and the toggle's current isOn to the context's visibility
            // callback.
            Context.OnVisibilityToggleChanged?.Invoke(itemData.Id, isApprovedToggle.isOn);
        }



        protected override void UpdatePosition(float normalizedPosition, float localPosition)
        {
            // The base call sets the position first, and the depth offset is added on top of it.
            base.UpdatePosition(normalizedPosition, localPosition);

            var pitch = 1f;
            // This is sin(π·p)·260. It is 0 at p = 0 and p = 1 and peaks at 260 when p = 0.5, so
            // the centered cell is pushed 260 units toward the camera.
            var offset = Mathf.Sin(normalizedPosition * Mathf.PI * pitch) * 65f * 4f;

            // Subtracting moves the cell along negative local z by the computed offset.
            transform.localPosition += new Vector3(0,0, -offset);
        }

    }
}
