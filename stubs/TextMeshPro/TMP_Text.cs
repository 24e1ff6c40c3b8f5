// Stand-in for TextMeshPro's text component (not its code): keeps its text; nothing is rendered.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
