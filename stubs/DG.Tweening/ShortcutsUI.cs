// Stand-in for DOTween's UI module (DG.Tweening): DOFade on a RawImage.
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this RawImage target, float endValue, float duration) =>
            ShortcutExtensions.To(target, duration, () => target.color.a, endValue, a => { var c = target.color; c.a = a; target.color = c; });
    }
}
