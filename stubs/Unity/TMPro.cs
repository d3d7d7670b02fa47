// Stand-in for TextMesh Pro's UI text (stubs/Unity): a Graphic holding its text; no glyphs are laid out.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [UnityEngine.SerializeField] private string m_text = "";

        public string text
        {
            get => m_text;
            set
            {
                m_text = value;
                SetVerticesDirty();
            }
        }
    }
}
