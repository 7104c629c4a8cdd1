// Stand-in for Unity's GUISkin: a set of GUIStyles (a plain class here, not an asset).
using System.Collections.Generic;

namespace UnityEngine {
    public class GUISkin {
        public GUIStyle box = Named("box");
        public GUIStyle button = Named("button");
        public GUIStyle label = Named("label");
        public GUIStyle textField = Named("textfield");
        public GUIStyle toggle = Named("toggle");
        public GUIStyle horizontalSlider = Named("horizontalslider");
        public GUIStyle window = Named("window");

        // Stub-only: the skin's extra named styles (an array in Unity).
        public List<GUIStyle> customStyles = new List<GUIStyle>();

        // The style of that name; a missing one is made (plain) and kept.
        public GUIStyle GetStyle(string styleName) {
            foreach (GUIStyle s in new GUIStyle[] { box, button, label, textField, toggle, horizontalSlider, window }) {
                if (s != null && string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
            }
            foreach (GUIStyle s in customStyles) {
                if (s != null && string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
            }
            GUIStyle made = Named(styleName);
            customStyles.Add(made);
            return made;
        }

        static GUIStyle Named(string styleName) {
            GUIStyle s = new GUIStyle();
            s.name = styleName;
            return s;
        }
    }
}
