// Stand-in for the TextMeshPro package, written for this project: the text component that the
// scripts set. State only. Not the package's code.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36f;

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }
    }
}
