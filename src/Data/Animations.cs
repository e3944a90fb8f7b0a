using System;

namespace WOK.Data
{
    /// <summary>
    /// A gift animation; Tag is the name the animation player knows it by ("no_animation" for none).
    /// </summary>
    [Serializable]
    public class Animations
    {
        public string Id;
        public string Name;
        public string Tag;
    }
}
