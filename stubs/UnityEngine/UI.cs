// Stand-in for UnityEngine.UI (Graphic, Image) and TextMeshPro's TextMeshProUGUI: they keep their
// text, colour and faded alpha; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        /// <summary>The canvas alpha the last cross-fade aims at; the fade itself is not drawn.</summary>
        public float alpha { get; private set; } = 1;

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            this.alpha = alpha;
        }
    }

    public class Image : Graphic
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = string.Empty;
    }
}
