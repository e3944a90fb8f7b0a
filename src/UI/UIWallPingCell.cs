using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    /// <summary>
    /// A brick on the wall: its thumbnail and highlight; its button raises its index, id and code.
    /// A brick flagged BrickAnimation flies into its place once.
    /// </summary>
    public class UIWallPingCell : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] Image thumbnail;
        [SerializeField] GameObject highlight;

        public event Action<int, string, string> OnCellTapped;
        public event Action<int, string> OnAnimationCompleted;

        int index;
        BrickData brick;
        Tween flyIn;

        void Awake()
        {
            button.onClick.AddListener(() => OnCellTapped?.Invoke(index, brick.Id, brick.Code));
        }

        /// <summary>The highlight shows a search's hit, so only on a filtered wall.</summary>
        public void Populate(int index, BrickData brick, bool isFiltered, Vector3 position)
        {
            flyIn.Kill(true);
            if (this.brick != brick)
            {
                ThumbnailsController.Instance?.GetThumbnailImage(brick.Thumbnail, image =>
                {
                    if (image != null && this.brick == brick)
                    {
                        thumbnail.sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
                    }
                });
            }
            this.index = index;
            this.brick = brick;
            highlight.SetActive(isFiltered && brick.IsHighlighted);
            transform.localPosition = position;
            if (brick.BrickAnimation)
            {
                // Cleared so the wall refreshed after the landing does not play it again.
                brick.BrickAnimation = false;
                transform.localPosition = position + Vector3.up * 1000f;
                flyIn = transform.DOLocalMove(position, 1f).SetEase(Ease.OutBack).OnComplete(() => OnAnimationCompleted?.Invoke(index, brick.Id));
            }
        }
    }
}
