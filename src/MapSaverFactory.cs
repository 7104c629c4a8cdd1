/// <summary>
/// Gives the saver of worlds; there is one kind, files in the world's folder.
/// </summary>
public static class MapSaverFactory {
    static readonly MapSaver mapSaver = new MapSaver();

    public static MapSaver GetMapSaver() {
        return mapSaver;
    }
}
