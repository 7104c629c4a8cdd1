public class BlockInterface {

    /// <summary>
    /// Selection shapes of the map editor, matching MapEditor.ToolBarRightTools.
    /// </summary>
    public class BlockSelectionType {
        public const int BLOCK = 0;
        public const int CHUNKCOLUMNSQUARE = 1;
        public const int CHUNKSURFACETHROUGH = 2;
        public const int CHUNKCOLUMNSQUARETHROUGH = 3;
        public const int CHUNKSURFACE = 4;
        public const int CHUNKYSURFACE = 5;
        public const int CHUNKXSURFACE = 6;
        public const int CHUNK = 7;
    }
}
