/*
 * Runs launch, main menu and world list flows through GameHarness. Relaunches on one data folder
 * count launches for the like and rate dialogs. Menu buttons are checked by the lines they log.
 * Worlds are made on disk by SaveWorld, and each test launches again before opening the list so
 * they are read.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupAndMenuTests
{
    static string T(EnumWords word) { return LanguageSet.GetText(word); }

    static bool Logged(string text)
    {
        lock (Debug.LogMessages) return Debug.LogMessages.Any(m => m.Contains(text));
    }

    [Fact]
    public void LikeDialogFromTheThirdLaunchThenRateDialogUntilNever()
    {
        GameHarness.Run(() =>
        {
            string data = GameHarness.NewDataFolder();
            // Launches 1 and 2 on the same data show no like dialog; the third shows it with five
            // inactive stars.
            GameHarness.Launch(data);
            Assert.True(GameHarness.Shows(T(EnumWords.Play)));
            GameHarness.Launch(data);
            Assert.False(GameHarness.Shows(T(EnumWords.TextDoYouLike)));

            GameHarness.Launch(data);
            Assert.True(GameHarness.Shows(T(EnumWords.TextDoYouLike)));
            Assert.Equal(5, GUI.Drawn.Count(d => d.Text == "StarInactive"));
            // Play behind the open dialog does nothing: the screen stays MainMenu until Later
            // closes it.
            GameHarness.ClickButton(T(EnumWords.Play));
            Assert.Equal(MainMenu.eScreen.MainMenu, MainMenu.currentScreen);
            GameHarness.ClickButton(T(EnumWords.Later));
            Assert.False(GameHarness.Shows(T(EnumWords.TextDoYouLike)));

            GameHarness.Launch(data);
            Assert.True(GameHarness.Shows(T(EnumWords.TextDoYouLike)));
            // Launch 4 shows the dialog again; the fifth star lights all five, and Send logs
            // RateGameUnity and stores 5 under StarLike.
            GUI.DrawnItem fifthStar = GUI.Drawn.Where(d => d.Text == "StarInactive").Last();
            InputDevice.Click(fifthStar.ScreenRect.x + 5, fifthStar.ScreenRect.y + 5);
            Engine.Frames(2);
            Assert.Equal(5, GUI.Drawn.Count(d => d.Text == "StarActive"));
            GameHarness.ClickButton(T(EnumWords.Send));
            Assert.True(Logged("[android] RateGameUnity"));
            Assert.Equal(5, PlayerPrefs.GetInt("StarLike", 0));

            // With a rating stored, launch 5 shows the rate dialog instead, and after Never launch
            // 6 shows neither.
            GameHarness.Launch(data);
            Assert.False(GameHarness.Shows(T(EnumWords.TextDoYouLike)));
            Assert.True(GameHarness.Shows(T(EnumWords.TextRateIt)));
            GameHarness.ClickButton(T(EnumWords.Never));
            Assert.False(GameHarness.Shows(T(EnumWords.TextRateIt)));

            GameHarness.Launch(data);
            Assert.False(GameHarness.Shows(T(EnumWords.TextRateIt)));
            // After the asd button is clicked, neither RateShowed nor CantidadInicios remains in
            // PlayerPrefs.
            GameHarness.ClickButton("asd");
            Assert.False(PlayerPrefs.HasKey("RateShowed"));
            Assert.False(PlayerPrefs.HasKey("CantidadInicios"));
        });
    }

    [Fact]
    public void MainMenuButtonsCallTheAndroidSideAndQuitEnds()
    {
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            // Without a data folder, either the SD card path was logged as set or it equals
            // persistentDataPath.
            Assert.True(Logged("SetSDCardPath") || GameSetup.SDCardPath == Application.persistentDataPath);
            // Each main-menu button is checked by the call it logs; Quit only raises
            // Engine.QuitRequested.
            GameHarness.ClickButton("SignIn");
            Assert.True(Logged("[android] SignInGooglePlayUnity"));
            GameHarness.ClickButton("Logros");
            Assert.True(Logged("[android] MostrarLogrosUnity"));
            GameHarness.ClickButton("leaderboard");
            Assert.True(Logged("[android] MostrarLeaderboardsUnity"));
            GameHarness.ClickButton("ShareButton");
            Assert.True(Logged("[android] ShareAppUnity"));
            GameHarness.ClickButton(T(EnumWords.Quit));
            Assert.True(Engine.QuitRequested);
        });
    }

    /// <summary>
    /// Writes a world folder by saving a position at the origin. savePath points at the name's
    /// folder under the SD path, and SizeX and SizeZ are set first so the list shows that size.
    /// </summary>
    static void SaveWorld(string name, int size)
    {
        MainMenu.savePath = GameSetup.SDCardPath + MainMenu.path + name + "/";
        WorldGenerator.SizeX = size;
        WorldGenerator.SizeZ = size;
        MapSaverFactory.GetMapSaver().SavePosition(Vector3.zero, Quaternion.identity);
    }

    [Fact]
    public void WorldListShowsSavedWorldsInOrderAndDeletesOnYes()
    {
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            SaveWorld("Alpha", WorldGenerator.worldSizes[0].x);
            SaveWorld("Beta", WorldGenerator.worldSizes[2].x);
            // The order key puts Beta at 0 and Alpha at 1, so Beta is listed first although Alpha
            // was saved first.
            PlayerPrefs.SetString("ordenMundos", "#Beta=0##Alpha=1#");
            GameHarness.Launch(Application.persistentDataPath);
            GameHarness.ClickButton(T(EnumWords.Play));

            var rows = GUI.Drawn.Where(d => d.Text == "Alpha" || d.Text == "Beta").Select(d => d.Text).ToList();
            Assert.Equal(new[] { "Beta", "Alpha" }, rows);
            // worldSizes[0] shows as Small and worldSizes[2] as Large.
            Assert.True(GameHarness.Shows(T(EnumWords.Small)) && GameHarness.Shows(T(EnumWords.Large)));

            // The first delete button is on the first row, Beta. No keeps it; Yes removes its
            // folder and its row.
            GameHarness.ClickButton("BotonDelete");
            Assert.True(GameHarness.Shows(T(EnumWords.DeleteMensaje2) + " 'Beta'?"));
            GameHarness.ClickButton(T(EnumWords.No));
            Assert.True(GameHarness.Shows("Beta"));

            GameHarness.ClickButton("BotonDelete");
            GameHarness.ClickButton(T(EnumWords.Yes));
            Assert.False(Directory.Exists(GameSetup.SDCardPath + MainMenu.path + "Beta"));
            Assert.False(GameHarness.Shows("Beta"));
            Assert.True(GameHarness.Shows("Alpha"));

            GameHarness.ClickButton(T(EnumWords.Back));
            Assert.True(GameHarness.Shows(T(EnumWords.Play)));
        });
    }

    [Fact]
    public void NewWorldNameIsFilteredAndAUsedNameHidesCreate()
    {
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            SaveWorld("Home", WorldGenerator.worldSizes[1].x);
            GameHarness.Launch(Application.persistentDataPath);
            GameHarness.ClickButton(T(EnumWords.Play));
            GameHarness.ClickButton(T(EnumWords.New));
            // One world exists, so the proposed name ends in 2.
            Assert.Equal(T(EnumWords.World) + " 2", MainMenu.newWorldName);

            GUI.DrawnItem field = GUI.Drawn.First(d => d.Kind == "textfield");
            InputDevice.Click(field.ScreenRect.x + 5, field.ScreenRect.y + 5);
            Engine.Frames(2);
            // Ten backspaces clear the field. Only letters, digits and spaces of the typed text
            // are kept, and it stops at 12 characters, giving "MyWorld2024 ".
            InputDevice.Type(new string('\b', 10) + "!My-World_2024 and more");
            Engine.Frames(2);
            Assert.Equal("MyWorld2024 ", MainMenu.newWorldName);

            // "home" is taken as the existing Home whatever the case, so the message shows and
            // Create is hidden.
            InputDevice.Type(new string('\b', 20) + "home");
            Engine.Frames(2);
            Assert.True(GameHarness.Shows(T(EnumWords.NameAlreadyExyst)));
            Assert.False(GameHarness.Shows(T(EnumWords.Create)));

            // Large sets size index 2; Cancel returns to the list.
            GameHarness.ClickButton(T(EnumWords.Large));
            Assert.Equal(2, MainMenu.newWorldSize);
            GameHarness.ClickButton(T(EnumWords.Cancel));
            Assert.True(GameHarness.Shows("Home"));

            // A name of only spaces gets a generated name, as an empty one does.
            GameHarness.ClickButton(T(EnumWords.New));
            // The field rect from the first opening is reused, so the field is expected at the
            // same place.
            InputDevice.Click(field.ScreenRect.x + 5, field.ScreenRect.y + 5);
            Engine.Frames(2);
            InputDevice.Type(new string('\b', 10) + "   ");
            Engine.Frames(2);
            GameHarness.ClickButton(T(EnumWords.Create));
            // A spaces-only name gets the proposed World 2 name.
            Assert.EndsWith("/" + T(EnumWords.World) + " 2/", MainMenu.savePath);
            GameHarness.WaitForPlay();
        });
    }
}
