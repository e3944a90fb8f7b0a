using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WOK.UI
{
    /// <summary>
    /// A cell of a UIList: shows the item it is given and raises its own events with the ids it
    /// shows.
    /// </summary>
    public abstract class UIListCell : MonoBehaviour
    {
        public abstract void Populate(object item);
    }

    /// <summary>
    /// A vertical list with one cell per item, each cloned from the hidden prototype beside it.
    /// Populate makes fresh cells every time, so handlers added to earlier cells go with them.
    /// </summary>
    public class UIList : MonoBehaviour
    {
        [SerializeField] GameObject cellPrototype;

        public List<GameObject> Cells { get; } = new List<GameObject>();

        public void Populate(IList items)
        {
            cellPrototype.SetActive(false);
            foreach (GameObject cell in Cells)
            {
                cell.SetActive(false);
                Destroy(cell);
            }
            Cells.Clear();
            foreach (object item in items)
            {
                GameObject cell = Instantiate(cellPrototype, cellPrototype.transform.parent, false);
                cell.SetActive(true);
                cell.GetComponent<UIListCell>()?.Populate(item);
                Cells.Add(cell);
            }
        }
    }
}
