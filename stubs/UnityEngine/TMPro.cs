// Stand-in for TextMesh Pro (TMPro): text components that keep their text, colour and font size
// and compute bounds from the visible characters (rich-text tags left out). Nothing is drawn.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        // A character cell is this share of the font size wide and high, in local units.
        const float CharWidth = 0.3f;
        const float LineHeight = 0.45f;

        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f;

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        public Bounds bounds
        {
            get
            {
                string[] lines = Regex.Replace(m_text, "<[^>]*>", "").Split('\n');
                int longest = 0;
                foreach (string line in lines) longest = Math.Max(longest, line.Length);
                Vector3 s = transform.lossyScale;
                var size = new Vector3(longest * m_fontSize * CharWidth * Mathf.Abs(s.x), (longest == 0 ? 0 : lines.Length) * m_fontSize * LineHeight * Mathf.Abs(s.y), 0f);
                return new Bounds(transform.position, size);
            }
        }
    }

    public class TextMeshPro : TMP_Text
    {
        [SerializeField] int m_sortingOrder;
        [SerializeField] int m_sortingLayerID;

        public int sortingOrder { get { return m_sortingOrder; } set { m_sortingOrder = value; } }
        public int sortingLayerID { get { return m_sortingLayerID; } set { m_sortingLayerID = value; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
