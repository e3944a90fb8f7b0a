/*
 * Finds the organisation controller and model in Awake, subscribes to the model's brick-details
 * event in Start, and then hides itself. Each load shows the first brick of the list and keeps it
 * for the reaction buttons, which select that brick on the controller before sending reaction 1, 2
 * or 3. Back ends the selection and shows the AR wall object again. The handler is removed only in
 * OnDestroy, so it keeps running while the panel is inactive, and it is what reveals the panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    /// <summary>
    /// The organisation counterpart of ARPingDetailsView: the selected business ping from the
    /// organisation model's details, its reactions, and back to the business AR wall.
    /// </summary>
    public class BusinessARPingDetailsView : MonoBehaviour
    {
        [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;
        public OrganizationBricksModel OrganizationBricksModel;

        [Header("UI")]
        [SerializeField] private TMP_Text brickIdText;
        [SerializeField] private TMP_Text sendByNameText;
        [SerializeField] private TMP_Text sendToNameText;
        [SerializeField] private TMP_Text ocassionText;
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private TMP_Text likeCountText;
        [SerializeField] private TMP_Text smileyCountText;
        [SerializeField] private TMP_Text loveCountText;
        [SerializeField] private GameObject ARViewObject;

        BrickData brick;

        public void Awake()
        {
            // Replaces any Inspector value with the first matching instance in the scene.
            OrganizationBricksController = FindFirstObjectByType<OrganizationBricksController>();
            OrganizationBricksModel = FindFirstObjectByType<OrganizationBricksModel>();
        }

        public void Start()
        {
            OrganizationBricksModel.OnLoadedBrickDetails += DisplayBrick;
            // Unity calls Start only on an active object, so the panel has to start active in the
            // scene for this subscription to happen before it hides.
            gameObject.SetActive(false);
        }

        void DisplayBrick(List<BrickData> pingsDetails, bool pageReset)
        {
            // An empty list leaves the previously shown brick, texts and visibility untouched.
            if (pingsDetails.Count == 0)
            {
                return;
            }
            // Only the first brick is shown; pageReset is not used.
            brick = pingsDetails[0];
            // The rich-text tags give the label and the code separate colours, so code 1042 reads
            // as Ping #1042.
            brickIdText.text = "<color=#CA387D>Ping </color><color=#717171>#" + brick.Code + "</color>";
            sendByNameText.text = brick.SenderName;
            sendToNameText.text = brick.ReceiverName;
            ocassionText.text = brick.Occasion;
            messageText.text = "<b><size=36>Message :</size></b> " + brick.Message;
            likeCountText.text = brick.TotalLikes.ToString();
            smileyCountText.text = brick.TotalCheers.ToString();
            loveCountText.text = brick.TotalLoves.ToString();
            // No business wall view opens this panel: it shows itself while its wall is up.
            gameObject.SetActive(ARViewObject.activeSelf);
        }

        public void OnLikeButtonClick()
        {
            React(1);
        }

        public void OnLoveButtonClick()
        {
            React(2);
        }

        public void OnCheerButtonClick()
        {
            React(3);
        }

        void React(int reaction)
        {
            // The reaction goes to the brick the controller selects for this id. A null selection
            // sends nothing, failures only reach the log, and no success callback is passed.
            OrganizationBricksController.SetSelectedBrick(brick.Id, brickData =>
            {
                if (brickData != null)
                {
                    OrganizationBricksController.SendBrickReaction(reaction, null, error => Debug.Log(error));
                }
            });
        }

        public void BackButtonTapped()
        {
            // The selection is ended before the panel swaps back to the AR wall object.
            OrganizationBricksController.CompleteSelectBrick();
            gameObject.SetActive(false);
            ARViewObject.SetActive(true);
        }

        public void OnDestroy()
        {
            // Unsubscribes so that the model no longer calls into a destroyed view.
            OrganizationBricksModel.OnLoadedBrickDetails -= DisplayBrick;
        }
    }
}
