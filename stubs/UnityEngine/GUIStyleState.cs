// Stand-in for Unity's GUIStyleState: a GUIStyle's text colour in one state.
namespace UnityEngine {
    public class GUIStyleState {
        public Color textColor = Color.black;
    }
}
