// Stand-in for Unity's UI (UnityEngine.UI): the state of a text, an image and a scroll list, nothing drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition;
        public Vector2 velocity;

        public void StopMovement() => velocity = new Vector2(0, 0);
    }
}
