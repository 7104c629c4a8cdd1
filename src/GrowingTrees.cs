using System.Collections.Generic;

/// <summary>
/// The saplings of the world (used on the main thread) and its play-time clock.
/// </summary>
public static class GrowingTrees {
    /// <summary>
    /// Seconds of play in this world; saved with the player's position.
    /// </summary>
    public static float counter;

    public static List<GrowingTree> trees = new List<GrowingTree>();

    public static void Add(GrowingTree tree) {
        tree.posInArray = trees.Count;
        trees.Add(tree);
    }

    public static void Remove(GrowingTree tree) {
        trees.Remove(tree);
        for (int i = 0; i < trees.Count; i++) {
            trees[i].posInArray = i;
        }
    }

    /// <summary>
    /// Advances the clock, then grows each sapling whose time has come. Called every frame
    /// while playing.
    /// </summary>
    public static void Tick(float deltaTime) {
        counter += deltaTime;
        for (int i = trees.Count - 1; i >= 0; i--) {
            if (trees[i].time <= counter) {
                trees[i].Grow();
            }
        }
    }
}
