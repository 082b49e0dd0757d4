// Stand-in for TextMesh Pro (TMPro): a text component that keeps its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
    }
}
