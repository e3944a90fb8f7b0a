using UnityEngine;

namespace WOK.UI
{
    /// <summary>
    /// The reaction buttons' popup on a brick cell: closed whenever the cell shows an item, opened
    /// and closed by its button.
    /// </summary>
    public class UIReactionPopup : MonoBehaviour
    {
        [SerializeField] GameObject popup;

        public void Init()
        {
            popup.SetActive(false);
        }

        public void ReactionButtonTapped()
        {
            popup.SetActive(!popup.activeSelf);
        }
    }
}
