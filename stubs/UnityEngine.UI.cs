// Stand-in for Unity's UI kit (UnityEngine.UI): the image and the label, holding what they show.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Text : Component
    {
        public string text;
    }
}
