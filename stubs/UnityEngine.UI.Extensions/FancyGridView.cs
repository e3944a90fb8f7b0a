// Stand-in for the UI Extensions' grid view and its cells: a horizontal row of cells, one per item,
// cloned from a cell prefab under a container and placed around a scroll position in items; the
// item at the position is centered. Timed scrolls run on the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public abstract class FancyGridViewCell<TItem, TContext> : MonoBehaviour where TContext : class, new()
    {
        public TContext Context { get; internal set; }

        /// <summary>Called once, after the cell is made and given its Context.</summary>
        public virtual void Initialize() { }
        public virtual void SetVisible(bool visible) => gameObject.SetActive(visible);
        public abstract void UpdateContent(TItem itemData);

        /// <summary>normalizedPosition: 0 at the container's left edge, 0.5 centered, 1 at the
        /// right edge; localPosition: the matching x. Resets the local position.</summary>
        protected internal virtual void UpdatePosition(float normalizedPosition, float localPosition)
        {
            transform.localPosition = new Vector3(localPosition, 0f, 0f);
        }
    }

    public abstract class FancyGridView<TItem, TContext> : MonoBehaviour where TContext : class, new()
    {
        [SerializeField] protected GameObject cellPrefab;
        /// <summary>Where cells go; this object when not set.</summary>
        [SerializeField] protected RectTransform cellContainer;
        /// <summary>Distance between neighbouring cells, as a share of the container's width.</summary>
        [SerializeField] protected float cellInterval = 0.5f;

        readonly List<FancyGridViewCell<TItem, TContext>> cells = new List<FancyGridViewCell<TItem, TContext>>();
        IList<TItem> items = Array.Empty<TItem>();
        TContext context;
        float position;
        Action stopScroll;

        protected TContext Context => context ??= new TContext();
        /// <summary>The scroll position in items: the index of the centered item when at rest.</summary>
        public float Position => position;

        /// <summary>Shows the items: makes the missing cells (Initialize once each), binds every
        /// cell to its item with UpdateContent and places them; spare cells are hidden.</summary>
        public virtual void UpdateContents(IList<TItem> itemsSource)
        {
            items = itemsSource ?? Array.Empty<TItem>();
            var container = cellContainer != null ? cellContainer : transform;
            while (cells.Count < items.Count)
            {
                var cell = Instantiate(cellPrefab, container, false).GetComponent<FancyGridViewCell<TItem, TContext>>();
                if (cell == null) throw new InvalidOperationException($"{cellPrefab.name} has no {typeof(FancyGridViewCell<TItem, TContext>).Name}");
                cell.Context = Context;
                cell.Initialize();
                cell.SetVisible(false);
                cells.Add(cell);
            }
            position = Mathf.Clamp(position, 0f, Mathf.Max(items.Count - 1, 0));
            Refresh(true);
        }

        public void JumpTo(int index)
        {
            stopScroll?.Invoke();
            SetPosition(index);
        }

        public void ScrollTo(int index, float duration)
        {
            if (duration <= 0f) { JumpTo(index); return; }
            stopScroll?.Invoke();
            stopScroll = ScrollAnimation.Run(this, position, Mathf.Clamp(index, 0, Mathf.Max(items.Count - 1, 0)), duration, SetPosition);
        }

        void SetPosition(float value)
        {
            position = Mathf.Clamp(value, 0f, Mathf.Max(items.Count - 1, 0));
            Refresh(false);
        }

        /// <summary>Cells strictly inside the container (0 < normalized < 1) are shown.</summary>
        void Refresh(bool rebind)
        {
            var container = cellContainer != null ? cellContainer : transform as RectTransform;
            float width = container != null ? container.rect.width : Screen.width;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                float normalized = 0.5f + (i - position) * cellInterval;
                bool visible = i < items.Count && normalized > 0f && normalized < 1f;
                cell.SetVisible(visible);
                if (rebind && i < items.Count) cell.UpdateContent(items[i]);
                if (visible) cell.UpdatePosition(normalized, (normalized - 0.5f) * width);
            }
        }
    }
}
