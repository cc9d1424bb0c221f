// Stand-in for Unity's TextMesh Pro (namespace TMPro): only what the game needs. The game imports
// the namespace (ButtonScript.cs) but calls nothing in it; the text component is here so the
// namespace exists.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        public virtual string text { get { return m_text; } set { m_text = value; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
