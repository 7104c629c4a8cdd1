/// <summary>
/// The game's texts. Only English is kept.
/// </summary>
public class LanguageSet
{
    /// <summary>
    /// Looks each word up in a switch of fixed English strings and returns it; the game has no
    /// language setting, so every caller gets the same text whatever the device's language.
    /// </summary>
    public static string GetText(EnumWords word)
    {
        // Each case returns at once, so no case falls through and their order has no effect; a
        // word may appear only once in the switch.
        switch (word)
        {
            case EnumWords.AlwaysDay: return "Always day";
            case EnumWords.AvisoSinMapasCreados1: return "You have no worlds yet.";
            case EnumWords.AvisoSinMapasCreados2: return "Press New to create one.";
            case EnumWords.Back: return "Back";
            case EnumWords.Blocks: return "Blocks";
            case EnumWords.Cancel: return "Cancel";
            // Shown when the templates fail to load; the text names the internet connection as the
            // cause, so change both together if the loading step changes.
            case EnumWords.CheckConnection: return "The templates could not be loaded. Check your internet connection.";
            case EnumWords.Create: return "Create";
            case EnumWords.DeleteMensaje1: return "Delete world";
            case EnumWords.DeleteMensaje2: return "Do you really want to delete";
            case EnumWords.DonwloadingTemplate: return "Downloading template...";
            case EnumWords.Flying: return "Flying";
            case EnumWords.Furniture: return "Furniture";
            case EnumWords.Help: return "Help";
            case EnumWords.ImportingOldMap: return "Importing old map";
            case EnumWords.Large: return "Large";
            case EnumWords.Later: return "Later";
            case EnumWords.Loading: return "Loading";
            case EnumWords.MapType: return "Map type";
            case EnumWords.Medium: return "Medium";
            case EnumWords.Menu: return "Menu";
            case EnumWords.NameAlreadyExyst: return "A world with that name already exists";
            case EnumWords.Never: return "Never";
            case EnumWords.New: return "New";
            case EnumWords.No: return "No";
            case EnumWords.NotFlying: return "Not flying";
            case EnumWords.Objects: return "Objects";
            case EnumWords.Plants: return "Plants";
            case EnumWords.Play: return "Play";
            case EnumWords.Quit: return "Quit";
            case EnumWords.Random: return "Random";
            case EnumWords.Rate: return "Rate";
            case EnumWords.RelocatePlayer: return "Relocate player";
            case EnumWords.Resume: return "Resume";
            case EnumWords.RotationSensitivity: return "Rotation sensitivity";
            case EnumWords.SavingMapPleaseWait: return "Saving map, please wait";
            case EnumWords.SelectWorld: return "Select a world";
            case EnumWords.Send: return "Send";
            case EnumWords.SkipHelp: return "Skip help";
            case EnumWords.Small: return "Small";
            case EnumWords.Sonido: return "Sound";
            case EnumWords.TextDoYouLike: return "Do you like the game?";
            case EnumWords.TextLockedTab: return "This tab is locked. Watch a video to unlock it.";
            case EnumWords.TextRateIt: return "Would you rate the game? It helps us a lot.";
            // The same sentence as the dig line of the help screen in HelpGUI, so the tutorial and
            // the help read alike; edit both if the wording changes.
            case EnumWords.TutorialDig: return "Hold your finger on a block to dig it.";
            case EnumWords.TutorialEndMessage: return "Well done! Now build your own world.";
            case EnumWords.TutorialFly: return "Tap jump twice quickly to fly, then fly around.";
            case EnumWords.TutorialInventory: return "Open the inventory.";
            case EnumWords.TutorialJump: return "Press the jump button to jump.";
            case EnumWords.TutorialPutBlock: return "Tap a block to put a block on it.";
            case EnumWords.TutorialQuickSlot: return "Choose another block in the quick bar.";
            case EnumWords.TutorialSelectInventoryBlock: return "Pick a block from the inventory.";
            case EnumWords.TutorialWalk: return "Use the joystick to walk.";
            case EnumWords.Unlock: return "Unlock";
            case EnumWords.World: return "World";
            case EnumWords.WorldName: return "World name";
            case EnumWords.Yes: return "Yes";
        }
        // Any word with no case above ends here and shows its enum identifier instead of a
        // sentence, so a new EnumWords member needs a case here or the player sees its raw name. A
        // value cast from an int outside the enum also lands here, and ToString then gives its
        // digits, for example "99".
        return word.ToString();
    }
}
