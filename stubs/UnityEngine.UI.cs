// Stand-in for Unity's UI (UnityEngine.UI): a slider is a component holding its value; nothing is drawn.
namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }
}
