// Stand-in for Unity's TextAnchor: where a GUIStyle places its text.
namespace UnityEngine {
    public enum TextAnchor {
        UpperLeft,
        UpperCenter,
        MiddleLeft,
        MiddleCenter
    }
}
