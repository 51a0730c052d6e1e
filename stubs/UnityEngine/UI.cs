// Stand-in for Unity's UI package (com.unity.ugui: UnityEngine.UI) and TextMeshPro (TMPro): the
// widgets' values only; the host prints what would be drawn.
namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
    }

    public class Slider : Selectable
    {
        public float maxValue = 1;
        [SerializeField]
        private float sliderValue;

        /// <summary>Kept between 0 and maxValue.</summary>
        public float value
        {
            get => sliderValue;
            set => sliderValue = Mathf.Clamp(value, 0, maxValue);
        }
    }

    public class Image : Behaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
