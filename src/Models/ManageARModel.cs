using System.Collections.Generic;
using UnityEngine;

namespace WOK.Models
{
    /// <summary>
    /// Enters and leaves the AR wall. No camera session is run here: entering shows the AR wall
    /// object of that name and hides the app's canvas; leaving does the reverse.
    /// </summary>
    public class ManageARModel : MonoBehaviour
    {
        public static ManageARModel Instance;
        /// <summary>
        /// True while an AR wall shows; alerts are not shown meanwhile.
        /// </summary>
        public static bool isARActive;

        [SerializeField] private GameObject appCanvas;
        [SerializeField] private List<GameObject> arWalls;

        private void Awake()
        {
            Instance = this;
        }

        public void EnableAR(string name)
        {
            var wall = arWalls.Find(x => x.name == name);
            if (wall == null)
            {
                Debug.LogError("No AR wall named " + name);
                return;
            }
            isARActive = true;
            appCanvas.SetActive(false);
            wall.SetActive(true);
        }

        public void DisableAR()
        {
            isARActive = false;
            arWalls.ForEach(x => x.SetActive(false));
            appCanvas.SetActive(true);
        }
    }
}
