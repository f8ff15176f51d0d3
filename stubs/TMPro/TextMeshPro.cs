// Stand-in for TextMesh Pro (TMPro.TextMeshPro): a 3D text that holds its text and color; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}
