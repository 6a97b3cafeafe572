/*
 * Widens the letter spacing of the Text on the same object by moving each glyph's vertices in the
 * UI mesh. ModifyMesh takes the mesh as a triangle stream, where each glyph is six vertices (two
 * triangles). ModifyVertices shifts each glyph right in proportion to its index within its line.
 * It moves center- and right-aligned lines back left so they keep their anchor. GetLines splits
 * the text using the text generator's cached line start indices, and setting spacing marks the
 * vertices dirty so the mesh is rebuilt.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class bl_TextSpace : BaseMeshEffect
    {
        /// <summary>
        /// Spacing as a percentage of the font size, limited to 0–100 in the Inspector.
        /// </summary>
        [SerializeField]
        [Range(0f, 100f)]
        private float m_spacing;

        protected bl_TextSpace() { }

        private Text text
        {
            // Looks the component up again on every access; nothing is cached.
            get { return gameObject.GetComponent<Text>(); }
        }

        private string[] GetLines()
        {
            IList<UILineInfo> _lines = text.cachedTextGenerator.lines;
            string[] lines = new string[_lines.Count];

            for (int i = 0; i < _lines.Count; i++)
            {
                if (i + 1 < _lines.Count)
                {
                    // Leaves out the one character just before the next line's start. For "ab\ncd"
                    // the starts are 0 and 3, so length = 3 - 1 - 0 = 2, giving "ab".
                    int length = _lines[i + 1].startCharIdx - 1 - _lines[i].startCharIdx;
                    lines[i] = text.text.Substring(_lines[i].startCharIdx, length);
                }
                else
                {
                    // The last line runs to the end of the string.
                    lines[i] = text.text.Substring(_lines[i].startCharIdx);
                }
            }

            return lines;
        }

        public float spacing
        {
            get { return m_spacing; }
            set
            {
                // Skipping equal values avoids a needless mesh rebuild.
                if (m_spacing == value)
                    return;
                m_spacing = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            Text t = GetComponent<Text>();
            if (t == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            string[] lines = GetLines();

            // Converts the percentage to mesh units. For spacing 10 and fontSize 20, each letter
            // moves 2 units further than the one before it.
            float letterPlace = spacing * t.fontSize / 100f;

            float normalizedOffset = 0f;
            // 0 keeps left-aligned text fixed at its left edge. 0.5 and 1 pull the line back by
            // half or all of its added width.
            switch (t.alignment)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.LowerLeft:
                    normalizedOffset = 0f;
                    break;
                case TextAnchor.UpperCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                    normalizedOffset = 0.5f;
                    break;
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    normalizedOffset = 1f;
                    break;
            }

            int lineIndex = 0;

            for (int lineNumber = 0; lineNumber < lines.Length; lineNumber++)
            {
                string line = lines[lineNumber];
                // For a 5-letter centered line with letterPlace 2: (5 - 1) * 2 * 0.5 = 4. The
                // letters then shift by -4, -2, 0, 2 and 4, which keeps the line centered.
                float offset = (line.Length - 1) * letterPlace * normalizedOffset;

                for (int charNumber = 0; charNumber < line.Length; charNumber++)
                {
                    // lineIndex counts glyph slots across all lines, so slot n owns vertices 6n to
                    // 6n+5 of the stream.
                    int c0 = lineIndex * 6;
                    int c1 = lineIndex * 6 + 1;
                    int c2 = lineIndex * 6 + 2;
                    int c3 = lineIndex * 6 + 3;
                    int c4 = lineIndex * 6 + 4;
                    int c5 = lineIndex * 6 + 5;

                    // Once the glyph's vertices would lie past the end of the stream, it returns
                    // and leaves the remaining vertices as they are.
                    if (c3 > verts.Count - 1)
                        return;

                    UIVertex uiv0 = verts[c0];
                    UIVertex uiv1 = verts[c1];
                    UIVertex uiv2 = verts[c2];
                    UIVertex uiv3 = verts[c3];
                    UIVertex uiv4 = verts[c4];
                    UIVertex uiv5 = verts[c5];

                    // Shifts only along x, by the letter's position in the line minus the
                    // alignment correction.
                    Vector3 offsetPos = Vector3.right * ((letterPlace * charNumber) - offset);

                    uiv0.position += offsetPos;
                    uiv1.position += offsetPos;
                    uiv2.position += offsetPos;
                    uiv3.position += offsetPos;
                    uiv4.position += offsetPos;
                    uiv5.position += offsetPos;

                    // UIVertex is a struct, so the changed copies have to be written back into the
                    // list.
                    verts[c0] = uiv0;
                    verts[c1] = uiv1;
                    verts[c2] = uiv2;
                    verts[c3] = uiv3;
                    verts[c4] = uiv4;
                    verts[c5] = uiv5;

                    lineIndex++;
                }
                // Skips one glyph slot between lines, to match the character that GetLines leaves
                // out at each line break.
                lineIndex++;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = new List<UIVertex>();
            // Takes the mesh as a flat triangle list; Clear and AddUIVertexTriangleStream then
            // replace it with the shifted vertices.
            vh.GetUIVertexStream(verts);

            ModifyVertices(verts);

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
