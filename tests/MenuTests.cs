/*
 * Drives the main menu through TestGame's scripted commands ("click", "key", "type", "show",
 * "wait") and checks the text log that game.Text accumulates, along with scene state and the files
 * in game.DataPath. xUnit builds a new instance for each test, so every test gets its own TestGame
 * and releases it in Dispose. Save fakes slot files of a chosen size and write time, Since cuts
 * the log down to what one step printed, and Active tells whether a named object is live.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests : IDisposable
{
    private readonly TestGame game = new TestGame();

    public void Dispose()
    {
        game.Dispose();
    }

    /// <summary>
    /// True only when the object found by name is active in the hierarchy, so a popup under an
    /// inactive canvas counts as hidden.
    /// </summary>
    private static bool Active(string name)
    {
        return Commands.Find(name, false).activeInHierarchy;
    }

    /// <summary>
    /// Writes size spaces so the file is exactly size bytes long, then backdates it. The slot list
    /// orders by this write time and reports this length.
    /// </summary>
    private string Save(string name, DateTime time, int size = 10)
    {
        var path = Path.Combine(game.DataPath, name + "_2_sss.txt");
        File.WriteAllText(path, new string(' ', size));
        File.SetLastWriteTime(path, time);
        return path;
    }

    /// <summary>
    /// game.Text only grows, so taking its Length before a step and cutting from there isolates
    /// that step's output.
    /// </summary>
    private string Since(int start)
    {
        return game.Text.Substring(start);
    }

    [Fact]
    public void MenuOpensWithAnalyticsAdsAndVersion()
    {
        // The flag is static, so it outlives earlier tests; resetting it makes the next menu load
        // act as the first one of the session.
        typeof(MainMenu).GetField("_adsAndAnalyticsInited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        var start = game.Text.Length;
        SceneManager.LoadScene(Consts.MenuScene);
        game.Run("wait 1", "show VersionText");
        var first = Since(start);
        Assert.Contains("Analytics: session started", first);
        Assert.Contains("Ads: init", first);
        Assert.Contains("Ads: interstitial", first);
        Assert.DoesNotContain("Ads: banner", first);
        Assert.Contains("VersionText: " + Scenes.Version, first);

        // On the second load the flag is already set, so a banner must appear instead of an
        // interstitial, and no new analytics session may start.
        start = game.Text.Length;
        SceneManager.LoadScene(Consts.MenuScene);
        game.Run("wait 1");
        var later = Since(start);
        Assert.Contains("Ads: banner", later);
        Assert.DoesNotContain("Ads: interstitial", later);
        Assert.DoesNotContain("Analytics: session started", later);
    }

    [Fact]
    public void SettingsToggleColorCorrectionAndShadows()
    {
        // Both objects are found before the clicks. The first click of each button must turn its
        // setting OFF and the second click back ON, so both settings have to start ON.
        var ccl = UnityEngine.Object.FindObjectOfType<ColorCorrectionLookup>();
        var light = UnityEngine.Object.FindObjectOfType<Light>();
        game.Run("click ColorCorrectionButton", "click ShadowsButton", "show ColorCorrectionText", "show ShadowsText");
        Assert.Contains("ColorCorrectionText: OFF", game.Text);
        Assert.Contains("ShadowsText: OFF", game.Text);
        Assert.False(ccl.enabled);
        Assert.Equal(LightShadows.None, light.shadows);

        game.Run("click ColorCorrectionButton", "click ShadowsButton", "show ColorCorrectionText", "show ShadowsText");
        Assert.Contains("ColorCorrectionText: ON", game.Text);
        Assert.Contains("ShadowsText: ON", game.Text);
        Assert.True(ccl.enabled);
        Assert.Equal(LightShadows.Soft, light.shadows);
    }

    [Fact]
    public void LinksShareAndOpenTheirAddresses()
    {
        game.Run("click ShareButton", "click RateButton", "click VkButton", "click YoutubeButton", "click TwitterButton");
        var store = "market://details?id=" + Application.identifier;
        // Share receives an empty file list and the store address built from
        // Application.identifier, and that same address is also opened.
        Assert.Contains("Share: files=[] text=" + store, game.Text);
        Assert.Contains("OpenURL: " + store, game.Text);
        Assert.Contains("OpenURL: " + Consts.VkGroupUrl, game.Text);
        Assert.Contains("OpenURL: " + Consts.YoutubeChannelUrl, game.Text);
        Assert.Contains("OpenURL: " + Consts.TwitterUrl, game.Text);
    }

    [Fact]
    public void NewWorldSuggestsFreeNameRefusesBadNamesAndLoadsTheMap()
    {
        game.Run("click PlayButton", "click NewButton", "click BigWorldButton", "show GameName");
        Assert.Contains("GameName: World0", game.Text);

        // An empty name is refused with an error popup that the close button hides.
        game.Run("type GameNameInput", "click CreateButton", "show ErrorMessage");
        Assert.True(Active("ErrorPopup"));
        Assert.Contains("ErrorMessage: Invalid file name", game.Text);
        game.Run("click CloseErrorButton");
        Assert.False(Active("ErrorPopup"));

        // Once a World0 file exists, that name is refused. After Escape and reopening the world
        // choice, the suggestion moves on to World1.
        Save("World0", DateTime.Now);
        game.Run("type GameNameInput World0", "click CreateButton", "show ErrorMessage");
        Assert.True(Active("ErrorPopup"));
        Assert.Contains("ErrorMessage: Game with such name already exists.", game.Text);
        game.Run("click CloseErrorButton", "key Escape", "click BigWorldButton", "show GameName");
        Assert.Contains("GameName: World1", game.Text);

        game.Run("click CreateButton", "wait 3");
        Assert.Equal("World1", SaveManager.Instance.SaveName);
        Assert.Equal(Consts.GameLevelName, SceneManager.GetActiveScene().name);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameController>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<TerrainRootProxy>());
    }

    [Fact]
    public void SlotsListSavesNewestFirstOrEmptyAndGoesBack()
    {
        // With no save files the list shows its Empty marker, and Back returns to the load-or-new
        // canvas.
        game.Run("click PlayButton", "click LoadButton", "wait 2");
        Assert.True(Active("Empty"));
        game.Run("click BackButton");
        Assert.False(Active("SlotsCanvas"));
        Assert.True(Active("LoadOrNewCanvas"));

        // The two files are written a day apart, and "newer" must be listed first. Sizes trace as
        // 100 bytes giving "100 B" and 1536 bytes giving 1536 / 1024 = "1.5 KB".
        var old = new DateTime(2024, 3, 4, 5, 6, 0);
        Save("older", old, 1536);
        Save("newer", old.AddDays(1), 100);
        game.Run("click LoadButton", "wait 2", "show SlotName", "show SlotDate", "show SlotSize",
            "show SlotName#2", "show SlotDate#2", "show SlotSize#2");
        // Carriage returns are stripped so the expected block matches whatever line ending the log
        // uses.
        Assert.Contains("SlotName: newer\nSlotDate: [03/05/2024 05:06]\nSlotSize: 100 B\n"
            + "SlotName#2: older\nSlotDate#2: [03/04/2024 05:06]\nSlotSize#2: 1.5 KB", game.Text.Replace("\r", ""));
        Assert.False(Active("Empty"));
    }

    [Fact]
    public void DeleteConfirmedRemovesTheFileAndRebuildsTheListOrIsCalledOff()
    {
        // "gone" is the newer file, so it heads the list and the first DeleteSlotButton targets
        // it.
        var path = Save("gone", DateTime.Now);
        Save("kept", DateTime.Now.AddDays(-1));
        game.Run("click PlayButton", "click LoadButton", "wait 2", "click DeleteSlotButton");
        // The confirm popup shows together with a second dark panel, and Cancel hides both without
        // touching the file.
        Assert.True(Active("ConfirmDeletePopup") && Active("DarkPanel#2"));
        game.Run("click CancelDeleteButton");
        Assert.False(Active("ConfirmDeletePopup") || Active("DarkPanel#2"));
        Assert.True(File.Exists(path));
        game.Run("click DeleteSlotButton");

        // After the confirm, the list is rebuilt with a single slot, and the last name it shows is
        // the remaining save.
        game.Run("click ConfirmDeleteButton", "wait 2", "show SlotName");
        Assert.False(Active("ConfirmDeletePopup"));
        Assert.False(File.Exists(path));
        Assert.Single(EngineHost.AllSceneObjects(), o => o.name == "SlotName");
        Assert.EndsWith("SlotName: kept", game.Text.TrimEnd());
    }

    [Fact]
    public void ShareSlotHandsFileTextTitleAndSubject()
    {
        Save("car", DateTime.Now);
        game.Run("click PlayButton", "click LoadButton", "wait 2", "click ShareSlotButton");
        // Share receives the version-2 path of save "car", the text "car.2", a fixed title and an
        // empty subject.
        Assert.Contains("Share: files=[" + SaveManager.PathFromSaveName("car", 2)
            + "] text=car.2 title=Share Level subject=", game.Text);
    }

    [Fact]
    public void EscapeGoesBackInEveryMenu()
    {
        // Each Escape steps back exactly one screen: create to world choice, world choice to
        // load-or-new, slots to load-or-new, and load-or-new closes.
        game.Run("click PlayButton", "key Escape");
        Assert.False(Active("LoadOrNewCanvas"));

        game.Run("click PlayButton", "click NewButton", "click BigWorldButton", "key Escape");
        Assert.False(Active("CreateCanvas"));
        Assert.True(Active("SelectWorldCanvas"));

        game.Run("key Escape");
        Assert.False(Active("SelectWorldCanvas"));
        Assert.True(Active("LoadOrNewCanvas"));

        game.Run("click LoadButton", "key Escape");
        Assert.False(Active("SlotsCanvas"));
        Assert.True(Active("LoadOrNewCanvas"));
    }

    [Fact]
    public void AndroidDialogsShowButtonsAndRunTheirActions()
    {
        string pressed = null;
        // Press(false) runs the second button's action and Press(true) runs the first, so each
        // dialog is shown again before it is pressed.
        AndroidDialog.ShowTwoButtonDialog("Quit?", "Yes", "No", () => pressed = "yes", () => pressed = "no");
        Assert.Contains("Dialog: Quit? [Yes] [No]", game.Text);
        AndroidDialogHost.Press(false);
        Assert.Equal("no", pressed);

        AndroidDialog.ShowTwoButtonDialog("Quit?", "Yes", "No", () => pressed = "yes", () => pressed = "no");
        AndroidDialogHost.Press(true);
        Assert.Equal("yes", pressed);

        AndroidDialog.ShowOneButtonDialog("Done", "OK", () => pressed = "ok");
        // The newline right after [OK] shows that a one-button dialog prints no second button.
        Assert.Contains("Dialog: Done [OK]" + Environment.NewLine, game.Text);
        AndroidDialogHost.Press(true);
        Assert.Equal("ok", pressed);
    }

    [Fact]
    public void SaveOfAnotherVersionShowsMismatchAndLoadsNothing()
    {
        // The JSON declares version 1. Load is cleared first so the test can see that loading
        // never gets switched on.
        File.WriteAllText(Path.Combine(game.DataPath, "old_2_sss.txt"), "{ \"Version\": 1, \"MapName\": \"BigWorld\" }");
        SaveManager.Instance.Load = false;
        game.Run("click PlayButton", "click LoadButton", "wait 2", "click SlotButton", "wait 3");
        Assert.Contains("Dialog: Mismatched Saver Version. Current Version is 2 but you're trying to open file which has version 1 [OK]", game.Text);
        // The save is still read, so its version is known, but the game scene is never loaded and
        // the menu stays open.
        Assert.Equal(1, SaveManager.Instance.LevelSaveDeserialized.Version);
        Assert.False(SaveManager.Instance.Load);
        Assert.Equal(Consts.MenuScene, SceneManager.GetActiveScene().name);
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameController>());
    }
}
