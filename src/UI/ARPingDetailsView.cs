/*
 * Shows the details of one selected brick and lets the user react to it or change its visibility.
 * Start subscribes DisplayBrick to BricksModel.OnLoadedBrickDetails and hides the view. Each load
 * fills the texts, counters and two images from the first brick in the list, and stores that brick
 * in the brick field. The reaction and visibility handlers first select that brick by Id through
 * BricksController, then send their request from the selection callback while LoadingView is
 * shown. BackButtonTapped ends the selection, clears the fields and swaps back to the AR view
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using WOK.Controllers;
using System;
using WOK.Models;

namespace WOK.UI
{
    using Data;

    public class ARPingDetailsView : MonoBehaviour
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;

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
        [SerializeField] private GameObject sendToObject;
        [SerializeField] private Button likeEmojiButton;
        [SerializeField] private Button cheerEmojiButton;
        [SerializeField] private Button loveEmojiButton;
        [SerializeField] private GameObject ARViewObject;

        /// <summary>
        /// Brick on screen at the moment; every button handler reads its Id, so DisplayBrick must
        /// have run before any of them is tapped.
        /// </summary>
        BrickData brick;

        public void Awake()
        {
            // These lookups overwrite whatever was assigned to the public fields in the Inspector.
            BricksController = FindFirstObjectByType<BricksController>();
            BricksModel = FindFirstObjectByType<BricksModel>();
        }

        public void Start()
        {
            BricksModel.OnLoadedBrickDetails += DisplayBrick;
            // The view starts hidden; Start does not run again when it is re-enabled, so the
            // subscription is made once and lasts until OnDestroy.
            gameObject.SetActive(false);
        }

        public void OnEnable()
        {
        }

        /// <summary>
        /// pageReset is not read. The list must hold at least one brick, because an empty list
        /// throws on the index below; any further bricks are ignored.
        /// </summary>
        private void DisplayBrick(List<BrickData> pingsDetails, bool pageReset) 
        {
            brick = pingsDetails[0];

            // The result is written into the brick data and into occasionPic, also when it arrives
            // after the texts below are set.
            ThumbnailsController.Instance.GetThumbnailImage(brick.IconUrl, (image) => {
                if (image != null)
                {
                    // The sprite covers the whole texture, with its pivot at the bottom-left
                    // corner, (0, 0) in normalized units.
                    Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0, 0));
                    brick.OccasionImage = newSprite;
                    occasionPic.sprite = newSprite;
                }
            });

            // Rich-text tags colour the label and the code separately; for example, code 42 shows
            // as Ping #42.
            brickIdText.text = "<color=#CA387D>Ping </color><color=#717171>#" + brick.Code + "</color>";
            sendByNameText.text = brick.SenderName;
            sendToNameText.text = brick.ReceiverName;
            // With either id missing, the "sent to" row shows.
            if (!string.IsNullOrEmpty(brick.SenderId) && !string.IsNullOrEmpty(brick.ReceiverId))
            {
                // String.Equals is ordinal and case-sensitive here, so ids that differ only in
                // case count as different users and the row stays visible.
                bool isSameUser = brick.SenderId.Equals(brick.ReceiverId);
                sendToObject.SetActive(!isSameUser);
            }
            else
            {
                sendToObject.SetActive(true);
            }

            ocassionText.text = brick.Occasion;
            messageText.text = "<b><size=36>Message :</size></b> " + brick.Message;
            likeCountText.text = brick.TotalLikes.ToString();
            smileyCountText.text = brick.TotalCheers.ToString();
            loveCountText.text = brick.TotalLoves.ToString();
            // If the first thumbnail callback already ran, brick.OccasionImage holds the new
            // sprite and this sets the same one. Otherwise it shows whatever the brick holds,
            // possibly null, until the callback replaces it.
            occasionPic.sprite = brick.OccasionImage;
            // The toggle is loaded from IsPrivate, and OnSetBrickVisibilityStatus later sends its
            // state back; only the owner sees it.
            isApprovedToggle.isOn = brick.IsPrivate;
            isApprovedToggle.gameObject.SetActive(brick.IsOwner);

            ThumbnailsController.Instance.GetThumbnailImage(brick.Image, (image) =>
            {
                if (image != null)
                {
                    Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0, 0));
                    brickPic.sprite = newSprite;
                }
            });

            // Reaction buttons are hidden for unapproved bricks, so this view offers no way to
            // react to them.
            var isApprovedBrick = brick.IsApproved;
            likeEmojiButton.gameObject.SetActive(isApprovedBrick);
            loveEmojiButton.gameObject.SetActive(isApprovedBrick);
            cheerEmojiButton.gameObject.SetActive(isApprovedBrick);
        }

        /// <summary>
        /// Sends reaction code 2 once the selection returns a brick; a null selection only logs.
        /// LoadingView is hidden on both success and error, and the error text is dropped.
        /// </summary>
        public void OnLoveButtonClick()
        {
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {
                    LoadingView.Instance.Show();
                    BricksController.SendBrickReaction(2, () =>
                    {
                        LoadingView.Instance.Hide();
                    }, (string error) =>
                    {
                        LoadingView.Instance.Hide();
                    });
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        /// <summary>
        /// Same flow as OnLoveButtonClick, with reaction code 1.
        /// </summary>
        public void OnLikeButtonClick()
        {
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {
                    LoadingView.Instance.Show();
                    BricksController.SendBrickReaction(1, () =>
                    {
                        LoadingView.Instance.Hide();
                    }, (string error) =>
                    {
                        LoadingView.Instance.Hide();
                    });
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        /// <summary>
        /// Same flow as OnLoveButtonClick, with reaction code 3.
        /// </summary>
        public void OnCheerButtonClick()
        {
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {
                    LoadingView.Instance.Show();
                    BricksController.SendBrickReaction(3, () =>
                    {
                        LoadingView.Instance.Hide();
                    }, (string error) =>
                    {
                        LoadingView.Instance.Hide();
                    });
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        /// <summary>
        /// Reads isApprovedToggle.isOn when the selection callback runs, not at the tap, and sends
        /// it as the new visibility. The returned message and any error are dropped after
        /// LoadingView is hidden.
        /// </summary>
        public void OnSetBrickVisibilityStatus()
        {
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                LoadingView.Instance.Show();
                BricksController.UpdateBrickVisibilityStatus(isApprovedToggle.isOn, (message) =>
                {
                    LoadingView.Instance.Hide();
                }, (string error) =>
                {
                    LoadingView.Instance.Hide();
                });
            });
        }

        /// <summary>
        /// The controller completes the selection before the view clears itself, hides, and
        /// reactivates ARViewObject.
        /// </summary>
        public void BackButtonTapped()
        {
            BricksController.CompleteSelectBrick();

            Reset();
            gameObject.SetActive(false);
            ARViewObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// Empties the texts and restores the default picture. occasionPic, the toggle and the
        /// emoji buttons keep their state until the next DisplayBrick sets them.
        /// </summary>
        public void Reset()
        {
            brickIdText.text = string.Empty;
            brickIdText.text = string.Empty;
            sendByNameText.text = string.Empty;
            sendToNameText.text = string.Empty;
            ocassionText.text = string.Empty;
            messageText.text = string.Empty;
            likeCountText.text = string.Empty;
            smileyCountText.text = string.Empty;
            loveCountText.text = string.Empty;
            brickPic.sprite = defaultbrickPic;
        }

        public void OnDestroy()
        {
            // Without this, BricksModel would keep a reference to the destroyed view and still
            // call DisplayBrick on it.
            BricksModel.OnLoadedBrickDetails -= DisplayBrick;
        }
    }
}
