namespace WOK.UI
{
    /// <summary>
    /// The gift animation's sound switch: the same switch as the push notifications one.
    /// </summary>
    public class UIAnimationSoundToggle : UINotificationToggle
    {
    }
}
