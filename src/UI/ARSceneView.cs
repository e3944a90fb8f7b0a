/*
 * Routes the AR scene's back button to the matching ping details view, or turns AR off when no
 * such view is found.
 */
using UnityEngine;

namespace WOK.UI
{
    using Models;

    public class ARSceneView : MonoBehaviour
    {
        public bool isBusinessAR;

        public void BackButtonTapped()
        {
            // FindFirstObjectByType skips inactive objects by default, so a hidden details view
            // falls through to DisableAR. That call is skipped when ManageARModel.Instance is
            // null.
            if (isBusinessAR)
            {
                var arView = FindFirstObjectByType<BusinessARPingDetailsView>();
                if (arView)
                {
                    arView.BackButtonTapped();
                }
                else
                {
                    ManageARModel.Instance?.DisableAR();
                }
            }
            else
            {
                var arView = FindFirstObjectByType<ARPingDetailsView>();
                if (arView)
                {
                    arView.BackButtonTapped();
                }
                else
                {
                    ManageARModel.Instance?.DisableAR();
                }
            }
        }  
    }
}
