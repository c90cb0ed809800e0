// Stand-in for TextMesh Pro (TMPro): a 3D text that keeps its string, and the base class of the input
// validators (the game's validators are in src/TMPro).
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        [SerializeField]
        private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        /// <summary>
        /// Returns the character to insert, or (char)0 to reject it; may rewrite the text and the
        /// caret position itself.
        /// </summary>
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
