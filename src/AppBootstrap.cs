using System.Collections.Generic;
using System.Linq;
using UIToolkit.UI;
using UnityEngine;
using WOK.Models;

namespace WOK
{
    /// <summary>
    /// Starts the app: calls Init on every model of the scene, then tells every object that the
    /// game started (OnGameStarted) and performs its segue to the first view.
    /// </summary>
    public class AppBootstrap : MonoBehaviour
    {
        public UISegue segueToFirstView;

        void Start()
        {
            List<IModel> models = FindObjectsOfType<MonoBehaviour>().OfType<IModel>().ToList();
            int pending = models.Count;
            foreach (IModel model in models)
            {
                model.Init(
                    initialized =>
                    {
                        if (--pending == 0)
                        {
                            StartGame();
                        }
                    },
                    (failed, error) => Debug.LogError(failed.GetType().Name + " failed to start: " + error));
            }
        }

        void StartGame()
        {
            foreach (GameObject root in FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToList())
            {
                root.BroadcastMessage("OnGameStarted", SendMessageOptions.DontRequireReceiver);
            }
            segueToFirstView.Perform();
        }
    }
}
