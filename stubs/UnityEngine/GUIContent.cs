// Stand-in for Unity's GUIContent: the text and/or image a GUI control shows.
namespace UnityEngine {
    public class GUIContent {
        public string text;
        public Texture image;

        public static readonly GUIContent none = new GUIContent("");

        public GUIContent(string text) {
            this.text = text;
        }
    }
}
