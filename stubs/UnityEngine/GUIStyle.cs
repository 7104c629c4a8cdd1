// Stand-in for Unity's GUIStyle: how a control looks; CalcSize is a plain estimate from the font size.
namespace UnityEngine {
    public class GUIStyle {
        static GUIStyle s_None;

        public string name = "";
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();

        public static GUIStyle none {
            get {
                if (s_None == null) s_None = new GUIStyle();
                return s_None;
            }
        }

        public GUIStyle() {
        }

        // fontSize 0 means the default font (14): 0.6 of it per character wide, 1.3 of it high.
        public Vector2 CalcSize(GUIContent content) {
            string text = content == null || content.text == null ? "" : content.text;
            if (text.Length == 0 && content != null && content.image != null) {
                return new Vector2(content.image.width, content.image.height);
            }
            float size = fontSize > 0 ? fontSize : 14;
            return new Vector2(size * 0.6f * text.Length, size * 1.3f);
        }

        public override string ToString() {
            return name;
        }
    }
}
