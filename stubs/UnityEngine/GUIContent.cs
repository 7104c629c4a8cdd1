// Stand-in for Unity's GUIContent: the text and/or image a GUI control shows.
namespace UnityEngine {
    public class GUIContent {
        public string text;
        public Texture image;

        public static readonly GUIContent none = new GUIContent("");

        public GUIContent() : this("") {
        }

        public GUIContent(string text) {
            this.text = text;
        }

        public GUIContent(Texture image) {
            text = "";
            this.image = image;
        }

        public GUIContent(string text, Texture image) {
            this.text = text;
            this.image = image;
        }
    }
}
