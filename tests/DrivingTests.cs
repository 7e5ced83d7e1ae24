/*
 * Runs a fresh test game per test through scripted input lines, touches, aims and key states, then
 * checks UI objects by name, the placed parts and the printed output. Parts are laid on ground
 * cells and reached through the aiming and wiring helpers of GameSceneTests, so each test depends
 * on the order in which it places and wires them. Printed output is checked through Printed, which
 * returns only the text added by the given lines.
 */
using System;
using System.IO;
using System.Linq;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static GameSceneTests;

/// <summary>
/// Context buttons, driving, saving, sharing and the world pieces.
/// </summary>
public class DrivingTests
{
    [Fact]
    public void ContextButtonsFollowTheAim()
    {
        using var game = NewGame();
        // Seven parts go on cells (0, 0) to (6, 0). The first six match the six buttons index by
        // index, and the wood block at index 6 has no button of its own.
        var parts = new[] { ToolType.Engine, ToolType.DriverSeat, ToolType.JetEngine, ToolType.Switch, ToolType.Button, ToolType.Sensor, ToolType.WoodBlock };
        var buttons = new[] { "EngineSetupButton", "EnterVehicleButton", "JetEngineSetupButton", "ToggleSwitcherButton", "PushButtonButton", "SensorSetupButton" };
        for (var i = 0; i < parts.Length; i++)
        {
            game.PutOnGround(parts[i], i, 0);
        }
        for (var i = 0; i < parts.Length; i++)
        {
            Aim(game, Top(i, 0));
            // For each aim, only the button with the same index is shown. Aiming at the wood block
            // (i = 6) expects all six hidden, since no j equals 6.
            Assert.Equal(buttons.Select((b, j) => j == i), buttons.Select(Shown));
        }
        Aim(game, Top(3, 0));
        // A switch that was never pressed reads OFF.
        Assert.Equal("OFF", On<Text>("ToggleSwitcherText").text);
    }

    [Fact]
    public void BuildUITogglesSwitchAndHoldsButton()
    {
        using var game = NewGame();
        var switcher = game.PutOnGround(ToolType.Switch, 0, 0).GetComponent<Switcher>();
        var button = game.PutOnGround(ToolType.Button, 1, 0).GetComponent<PushButton>();
        Press(game, Top(0, 0), "ToggleSwitcherButton");
        Assert.True(switcher.IsOn);
        Assert.Equal("ON", On<Text>("ToggleSwitcherText").text);
        // A second click with the aim unchanged turns the switch back off.
        game.Run("click ToggleSwitcherButton");
        Assert.False(switcher.IsOn);
        Assert.Equal("OFF", On<Text>("ToggleSwitcherText").text);
        Aim(game, Top(1, 0));
        // The push button reports on while the touch is held and off again once it is released.
        Hold(game, "PushButtonButton", () => Assert.True(button.IsOn));
        Assert.False(button.IsOn);
    }

    /// <summary>
    /// Holds a touch control through a wait 2 line before the check, then releases it and runs wait
    /// 1, so the caller's next assert sees the release.
    /// </summary>
    private static void Hold(TestGame game, string touch, Action held)
    {
        TCKInput.SetTouch(touch, true);
        game.Run("wait 2");
        held();
        TCKInput.SetTouch(touch, false);
        game.Run("wait 1");
    }

    [Fact]
    public void DriveFromTheSeatAndLeave()
    {
        using var game = NewGame();
        var seat = game.PutOnGround(ToolType.DriverSeat, 0, 0).GetComponent<DriverSeat>();
        var engine = game.PutOnGround(ToolType.Engine, 1, 0).GetComponent<Engine>();
        // The seat is wired to the engine before it is entered, so the driving keys below act on
        // this engine.
        Wire(game, Top(0, 0), Top(1, 0));
        Press(game, Top(0, 0), "EnterVehicleButton");
        Assert.True(Shown("CarUI") && Shown("CarCamera") && Shown("CarController") && !Shown("GameUI"));
        game.Run("key W 10");
        // After key W 10 the speed is 1.52, key S 60 takes it past zero to -4.92, and wait 70 with
        // touch CarUp 5 leaves 0.72, each compared to three decimals.
        Assert.Equal(1.52f, engine.CurrentSpeed, 3);
        game.Run("key S 60");
        Assert.Equal(-4.92f, engine.CurrentSpeed, 3);
        game.Run("wait 70", "touch CarUp 5");
        Assert.Equal(0.72f, engine.CurrentSpeed, 3);
        // With A and D held together the wheel reads 30, with D alone -30, and after key D runs it
        // reads 0.
        EngineHost.SetKey(KeyCode.A, true);
        EngineHost.SetKey(KeyCode.D, true);
        game.Run("wait 1");
        var both = seat.WheelRotation;
        EngineHost.SetKey(KeyCode.A, false);
        game.Run("wait 1");
        var right = seat.WheelRotation;
        game.Run("key D");
        Assert.Equal((30f, -30f, 0f), (both, right, seat.WheelRotation));

        // Q leaves the vehicle. An interstitial ad is printed, the walking UI and player come
        // back, the engine speed drops to 0, and the player stands exactly 2 units above the seat.
        Assert.Contains("Ads: interstitial", Printed(game, "key Q"));
        Assert.True(Shown("GameUI") && Shown("Player") && !Shown("CarUI") && !Shown("CarController"));
        Assert.Equal(0f, engine.CurrentSpeed);
        Assert.True(seat.transform.position + Vector3.up * 2 == Commands.Find("Player", false).transform.position);
        Press(game, Top(0, 0), "EnterVehicleButton");
        // The CarExit touch is a second way out of the vehicle.
        game.Run("touch CarExit");
        Assert.True(Shown("GameUI") && !Shown("CarUI"));
    }

    [Fact]
    public void CarUIButtonsToggleAndHold()
    {
        using var game = NewGame();
        game.PutOnGround(ToolType.DriverSeat, 0, 0);
        var switcher = game.PutOnGround(ToolType.Switch, 1, 0).GetComponent<Switcher>();
        var button = game.PutOnGround(ToolType.Button, 2, 0).GetComponent<PushButton>();
        Wire(game, Top(1, 0), Top(0, 0));
        Wire(game, Top(2, 0), Top(0, 0));
        Press(game, Top(0, 0), "EnterVehicleButton");
        // The Status image follows the wired switch: red while it is off and green while it is on.
        var status = On<Image>("Status");
        Assert.Equal(Color.red, status.color);
        game.Run("click SwitcherCarButton");
        Assert.True(switcher.IsOn && status.color == Color.green);
        game.Run("click SwitcherCarButton");
        Assert.True(!switcher.IsOn && status.color == Color.red);
        Hold(game, "PushButton2", () => Assert.True(button.IsOn));
        Assert.False(button.IsOn);
    }

    [Fact]
    public void SaveWritesTheFile()
    {
        // The world name garage becomes the start of the save file name written under DataPath.
        using var game = NewGame("garage");
        var status = On<Text>("SaveStatusText");
        On<Button>("SaveButton").onClick.Invoke();
        // The status reads Saving... right after the click and changes once wait 1 has run.
        Assert.Equal("Saving...", status.text);
        game.Run("wait 1");
        Assert.Equal("Saved successfully", status.text);
        Assert.Contains("\"MapName\": \"BigWorld\"", File.ReadAllText(Path.Combine(game.DataPath, "garage_2_sss.txt")));
    }

    [Fact]
    public void ShareScreenshotAndRate()
    {
        using var game = NewGame();
        // Share writes screenshot.png under DataPath and prints it as the shared file. Rate prints
        // an OpenURL to the store page for Application.identifier.
        var printed = Printed(game, "click ShareButton", "click RateButton");
        var shot = Path.Combine(game.DataPath, "screenshot.png");
        Assert.True(File.Exists(shot));
        Assert.Contains("Share: files=[" + shot + "]", printed);
        Assert.Contains("OpenURL: market://details?id=" + Application.identifier, printed);
    }

    [Fact]
    public void WorldPiecesWork()
    {
        using var game = NewGame();
        // Starting the world has already printed a screenshot line.
        Assert.Matches(@"Screenshot: .*screen\d+\.png", game.Text);
        var windmill = Commands.Find("Windmill", false).transform;
        // Tilted, it still spins about its own up
        windmill.rotation = Quaternion.Euler(90, 0, 0);
        // Both forward vectors are unit vectors, so the dot product of their cross product with up
        // is the sine of the turn about up. 2π/180 is 0.0349, which equals sin 2° to three places,
        // so 50 waits turn the windmill about 2 degrees.
        var before = windmill.forward;
        game.Run("wait 50");
        Assert.Equal(2 * Math.PI / 180, Vector3.Dot(Vector3.Cross(before, windmill.forward), windmill.up), 3);

        // Block a spans x 17 to 17.5, so the bearing aim from x 19.5 looking left reaches its
        // right face at x 17.5.
        var a = game.PutOnGround(ToolType.WoodBlock, 17, 19.5f);
        Select(game, 24);
        // Beside the teleporter's box: a bearing, then a two-block hinged body, moved into the box
        // by hand as driving would move it.
        var atBearing = Face(17.5f, 0.25f, 19.75f, Vector3.left);
        Aim(game, atBearing);
        game.Run("key E");
        Use(game, ToolType.WoodBlock, atBearing);
        Use(game, ToolType.WoodBlock, Face(18, 0.25f, 19.75f, Vector3.left));
        // The hinged body is the single root named object. Its two blocks' offsets from it are
        // recorded to show that they move with it.
        var hinged = Object.FindObjectsOfType<Root>().Single(r => r.name == "object");
        var blocks = Object.FindObjectsOfType<Block>().Where(b => b.Root == hinged).ToArray();
        var offsets = blocks.Select(b => b.transform.position - hinged.transform.position).ToArray();
        // A one-unit move right puts the body in the teleporter's box. After one frame it sits at
        // (0, 5, 0), with both blocks still at their recorded offsets.
        hinged.transform.position += Vector3.right;
        game.Run("wait 1");
        Assert.True(new Vector3(0, 5, 0) == hinged.transform.position);
        Assert.Equal(offsets, blocks.Select(b => b.transform.position - hinged.transform.position));
        Assert.Equal(2, offsets.Length);
        // Aiming from the left at x 17 reaches block a, and key R removes it, after which a
        // compares equal to null.
        Aim(game, Face(17, 0.25f, 19.75f, Vector3.right));
        game.Run("key R");
        Assert.True(a == null);

        game.PutOnGround(ToolType.DriverSeat, 0, 0);
        game.PutOnGround(ToolType.Engine, 1, 0);
        game.PutOnGround(ToolType.Switch, 2, 0);
        // A new jet engine starts with its default flame color.
        var flame = game.PutOnGround(ToolType.JetEngine, 3, 0).GetComponent<JetEngineInit>();
        Assert.Equal(flame.FlameMaterialDefault.color, flame.FlameRenderer.sharedMaterial.color);
        Wire(game, Top(0, 0), Top(1, 0));
        Wire(game, Top(2, 0), Top(3, 0));
        // This is evaluated only when Assert.Equal reads it. It expects one line per wire in
        // wiring order: seat to engine, then switch to jet engine.
        var colors = Object.FindObjectsOfType<LineRenderer>().Select(l => l.material.color);
        Assert.Equal(new[] { Consts.DriverSeatLineColor, Consts.SwitcherLineColor }, colors);
    }
}
