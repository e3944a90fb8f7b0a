using System;
using TMPro;
using UnityEngine;

namespace WOK.UI
{
    /// <summary>
    /// The bar above the wall naming the active filter, with a button to remove it.
    /// </summary>
    public class UIFilterPanel : MonoBehaviour
    {
        [SerializeField] GameObject panel;
        [SerializeField] TMP_Text filterText;

        public event Action OnFilterCancelTapped;

        /// <summary>Shown while a filter is on (type above 0) unless forced hidden.</summary>
        public void SetFilter(int type, string search, bool isForceHideFilterPanel)
        {
            filterText.text = search;
            panel.SetActive(type > 0 && !isForceHideFilterPanel);
        }

        public void CancelButtonTapped()
        {
            panel.SetActive(false);
            OnFilterCancelTapped?.Invoke();
        }
    }
}
