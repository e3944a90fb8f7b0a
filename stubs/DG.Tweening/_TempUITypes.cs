// Placeholder for Unity UI's Graphic and RawImage (UnityEngine.UI) until the UI stand-in joins; delete then.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class RawImage : Graphic { }
}
