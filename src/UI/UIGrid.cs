using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.UI
{
    /// <summary>
    /// The wall: one UIWallPingCell per brick, cloned from the hidden prototype beside it and laid
    /// out in columns of rows. Cells are kept and rebound on each update; the callbacks are set,
    /// not added, so setting them on every load does not stack them.
    /// </summary>
    public class UIGrid : MonoBehaviour
    {
        [SerializeField] UIWallPingCell cellPrototype;
        [SerializeField] int rows = 5;
        [SerializeField] Vector2 cellSize = new Vector2(200f, 100f);

        public List<UIWallPingCell> Cells { get; } = new List<UIWallPingCell>();

        Action<int, string, string> onCellClicked;
        Action<int, string> onCellAnimationCompleted;
        bool isFiltered;

        public void OnCellClicked(Action<int, string, string> callback)
        {
            onCellClicked = callback;
        }

        public void OnCellAnimationCompleted(Action<int, string> callback)
        {
            onCellAnimationCompleted = callback;
        }

        public void SetFilter(bool isFiltered)
        {
            this.isFiltered = isFiltered;
        }

        public void UpdateContents(IList<BrickData> bricks)
        {
            cellPrototype.gameObject.SetActive(false);
            while (Cells.Count < bricks.Count)
            {
                UIWallPingCell cell = Instantiate(cellPrototype, cellPrototype.transform.parent, false);
                cell.OnCellTapped += (index, id, code) => onCellClicked?.Invoke(index, id, code);
                cell.OnAnimationCompleted += (index, id) => onCellAnimationCompleted?.Invoke(index, id);
                Cells.Add(cell);
            }
            for (int i = 0; i < Cells.Count; i++)
            {
                Cells[i].gameObject.SetActive(i < bricks.Count);
                if (i < bricks.Count)
                {
                    Cells[i].Populate(i, bricks[i], isFiltered, new Vector3(i / rows * cellSize.x, -(i % rows) * cellSize.y, 0f));
                }
            }
        }
    }
}
