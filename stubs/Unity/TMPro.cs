// Stand-in for TextMesh Pro's UI text (stubs/Unity): a Graphic holding its text; no glyphs are laid out.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [UnityEngine.SerializeField] private string _text = "";

        public string text
        {
            get => _text;
            set
            {
                _text = value;
                SetVerticesDirty();
            }
        }
    }
}
