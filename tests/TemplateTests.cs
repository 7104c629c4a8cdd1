/*
 * Runs the new-world-from-template flow against a local TemplateServer that serves the zip files
 * of a temp folder. The module initializer starts it and routes the process's HTTP through it.
 * Each test drops files into that folder before the menu asks for the list. One test points the
 * proxy at a closed port and restores the old value after.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class TemplateTests
{
    /// <summary>
    /// The served folder, shared by every test; a file written here shows in the next list request.
    /// </summary>
    static string templates;

    // WebClient's default proxy is read from http_proxy once a process, at the first request, and every launch of
    // the menu asks for the template list: so before any test runs, the whole test process goes through the stand-in.
    [ModuleInitializer]
    internal static void StartTemplateServer()
    {
        templates = Directory.CreateTempSubdirectory("templates-").FullName;
        // Port 0 lets the server take a free port, read back through Port.
        TemplateServer server = new TemplateServer(templates, 0);
        server.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
    }

    static string T(EnumWords word) { return LanguageSet.GetText(word); }

    static void OpenMapTypeList()
    {
        GameHarness.ClickButton(T(EnumWords.Play));
        GameHarness.ClickButton(T(EnumWords.New));
        GameHarness.ClickButton(T(EnumWords.Random));
    }

    [Fact]
    public void MapTypeListsTemplatesWithRandomFirstAndTheChosenOneNamesTheButton()
    {
        // Not real zips: these are only listed, never downloaded.
        File.WriteAllText(Path.Combine(templates, "Alpine.zip"), "only listed");
        File.WriteAllText(Path.Combine(templates, "Bay.zip"), "only listed");
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            OpenMapTypeList();
            GameHarness.WaitUntil(() => GameHarness.Shows("Bay"), 10);
            // Buttons in draw order, leaving out asd: Random first, then the templates.
            var buttons = GUI.Drawn.Where(d => d.Kind == "button" && d.Text != "asd").Select(d => d.Text);
            Assert.Equal(new[] { T(EnumWords.Random), "Alpine", "Bay" }, buttons.Take(3));

            // Choosing Bay puts its name on the button and hides Random and the size choices;
            // clicking Bay reopens the list, and Random brings the sizes back.
            GameHarness.ClickButton("Bay");
            Assert.True(GameHarness.Shows("Bay") && GameHarness.Shows(T(EnumWords.Create)));
            Assert.False(GameHarness.Shows(T(EnumWords.Random)) || GameHarness.Shows(T(EnumWords.Small)));

            GameHarness.ClickButton("Bay");
            GameHarness.ClickButton(T(EnumWords.Random));
            Assert.True(GameHarness.Shows(T(EnumWords.Random)) && GameHarness.Shows(T(EnumWords.Small)));
        });
    }

    [Fact]
    public void WithTheServerUnreachableTheListSaysCheckConnectionAndBackCloses()
    {
        // Binds a free port and releases it, so nothing listens there once the proxy points at it.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        try
        {
            GameHarness.Run(() =>
            {
                GameHarness.Launch();
                OpenMapTypeList();
                Stopwatch watch = Stopwatch.StartNew();
                // Waits over 2 seconds of real time before expecting CheckConnection.
                GameHarness.WaitUntil(() => watch.Elapsed.TotalSeconds > 2);
                Assert.True(GameHarness.Shows(T(EnumWords.CheckConnection)));
                GameHarness.ClickButton(T(EnumWords.Back));
                Assert.True(GameHarness.Shows(T(EnumWords.Random)) && GameHarness.Shows(T(EnumWords.Create)));
            });
        }
        finally
        {
            // The variable is process-wide, so the previous value is put back even when the run
            // fails.
            Environment.SetEnvironmentVariable("http_proxy", proxy);
        }
    }

    [Fact]
    public void ADownloadThatFailsGoesBackToTheNewWorldScreen()
    {
        File.WriteAllText(Path.Combine(templates, "Gone.zip"), "removed before the download");
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            OpenMapTypeList();
            GameHarness.WaitUntil(() => GameHarness.Shows("Gone"), 10);
            GameHarness.ClickButton("Gone");
            // Deleted after being listed and chosen, so the download fails; the menu returns to
            // NameNewWorld with Gone still chosen.
            File.Delete(Path.Combine(templates, "Gone.zip"));
            GameHarness.ClickButton(T(EnumWords.Create));
            GameHarness.WaitUntil(() => MainMenu.currentScreen == MainMenu.eScreen.NameNewWorld, 10);
            Engine.Frames(2);
            Assert.True(GameHarness.Shows("Gone") && GameHarness.Shows(T(EnumWords.Create)));
        });
    }

    [Fact]
    public void CreateFromATemplateDownloadsUnzipsAndLoadsThatWorldAtItsSize()
    {
        GameHarness.Run(() =>
        {
            // The template: a small world saved by the game, with a stone put where no terrain reaches, zipped from its folder.
            GameHarness.NewWorld(0);
            Vector3i stone = new Vector3i(3, 30, 3);
            // Y 30 is above the terrain, so this stone can only come from the template; its chunk
            // is saved before the folder is zipped.
            Map.Instance.SetBlockAndRecompute(new BlockData(Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Stone), stone), stone);
            Map.Instance.GetChunk(Chunk.ToChunkPosition(stone)).Save();
            ZipFile.CreateFromDirectory(MainMenu.savePath, Path.Combine(templates, "Castle.zip"));

            // A medium world played first, then back to the menu for a new world from the template.
            GameHarness.NewWorld(1);
            GameHarness.Key(KeyCode.Escape);
            GameHarness.ClickButton(T(EnumWords.Menu));
            GameHarness.WaitUntil(() => GameHarness.Shows(T(EnumWords.New)));
            GameHarness.ClickButton(T(EnumWords.New));
            GameHarness.ClickButton(T(EnumWords.Random));
            GameHarness.WaitUntil(() => GameHarness.Shows("Castle"), 10);
            GameHarness.ClickButton("Castle");
            GameHarness.ClickButton(T(EnumWords.Create));

            // The black part of the progress bar, 600 wide at 0 %, shrinks as the zip comes in.
            var blackWidths = new List<float>();
            // Each frame adds the widths of every blackSquare item but the first until the
            // download screen is left. Some must lie strictly between 0 and 600, and the widths
            // must never grow.
            GameHarness.WaitUntil(() =>
            {
                blackWidths.AddRange(GUI.Drawn.Where(d => d.Text == "blackSquare").Skip(1).Select(d => d.ScreenRect.width));
                return MainMenu.currentScreen != MainMenu.eScreen.DownloadingTemplate;
            });
            Assert.Contains(blackWidths, w => w > 0 && w < 600);
            Assert.Equal(blackWidths.OrderByDescending(w => w), blackWidths);

            GameHarness.WaitForPlay();
            // position.txt lies in the new world's folder, and the stone at 3,30,3 came from the
            // template.
            Assert.True(File.Exists(GameSetup.SDCardPath + MainMenu.path + MainMenu.newWorldName + "/position.txt"));
            Assert.Equal(2 * 2 * 2, Map.Instance.GetChunks().Count()); // the template's 32 x 32 x 32, not the last world's 64
            Assert.Equal(EnumBlocks.Stone, Map.Instance.GetBlock(stone).block.GetBlockType());
        });
    }
}
