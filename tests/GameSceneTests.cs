/*
 * Plays the game scene through a TestGame. Each test starts a new world, places parts on ground
 * cells, aims the camera with Top and Face, and drives menus through click, key, scroll and wait
 * lines, then checks the resulting parts, joints, links and UI objects. The helpers are shared
 * with DrivingTests through a static import. Parts are found again by position with At, and UI
 * objects by name with On and Shown.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.ConfigurableJointMotion;
using static UnityEngine.Vector3;
using Object = UnityEngine.Object;

/// <summary>
/// The game scene's jobs as a player runs them; block-type parts are placed past OnEnter.
/// </summary>
public class GameSceneTests
{
    /// <summary>
    /// Each test disposes the game through using. The name is the world's name, which
    /// SaveWritesTheFile finds at the start of the save file name.
    /// </summary>
    internal static TestGame NewGame(string name = "car")
    {
        var game = new TestGame();
        game.NewWorld(name);
        return game;
    }

    // Down onto the part on the ground cell (x, 0, z); at the point (x, y, z) from 2 units back.
    internal static (Vector3, Vector3) Top(float x, float z)
    {
        // Top(2, 0) looks from (2.25, 3, 0.25) straight down, over the middle of a half-unit part
        // on that cell.
        return (new Vector3(x + 0.25f, 3, z + 0.25f), down);
    }

    internal static (Vector3, Vector3) Face(float x, float y, float z, Vector3 direction)
    {
        // Face(0.5, 0.25, 0.25, left) looks from (2.5, 0.25, 0.25) toward -x. With nothing in
        // between, it reaches the face at x 0.5.
        return (new Vector3(x, y, z) - direction * 2, direction);
    }

    internal static void Aim(TestGame game, (Vector3, Vector3) aim)
    {
        game.Look(aim.Item1, aim.Item2);
    }

    internal static void Press(TestGame game, (Vector3, Vector3) aim, string button = "PlaceButton")
    {
        Aim(game, aim);
        // The button defaults to PlaceButton, so a bare Press places the selected tool.
        game.Run("click " + button);
    }

    internal static void Use(TestGame game, ToolType tool, (Vector3, Vector3) aim)
    {
        game.Use(tool, aim.Item1, aim.Item2);
    }

    internal static void Select(TestGame game, int slot)
    {
        // Clicks InventoryQuickSlot0 (which empties it when it is filled), adds the given slot to
        // quick access and closes the inventory. In these tests, slot 24 is used for bearings, 25
        // for wheels and 35 for the connector.
        game.Run("click InventoryButton", "click InventoryQuickSlot0", "click InventorySlot#" + slot, "click AddToQuickAccessButton", "click CloseInventoryButton");
    }

    internal static void Wire(TestGame game, (Vector3, Vector3) a, (Vector3, Vector3) b)
    {
        // The two presses form one pair in order, and the connector accepts only some orders (see
        // Connector_LinksPairsInTheAcceptedOrder).
        Select(game, 35);
        Press(game, a);
        Press(game, b);
    }

    internal static T At<T>(float x, float y, float z) where T : Component
    {
        // Single throws unless exactly one T is at the point, so a stray or missing part fails the
        // test right there.
        return TestGame.AllAt<T>(new Vector3(x, y, z)).Single();
    }

    internal static T On<T>(string name) where T : Component
    {
        return Commands.Find(name, false).GetComponent<T>();
    }

    internal static bool Shown(string name)
    {
        // Reads activeSelf, so an object under a hidden parent still counts as shown.
        return Commands.Find(name, false).activeSelf;
    }

    internal static string Printed(TestGame game, params string[] lines)
    {
        // Only the text added while these lines run is returned.
        var start = game.Text.Length;
        game.Run(lines);
        return game.Text.Substring(start);
    }

    [Fact]
    public void StartSetsUpAControlForEveryTool()
    {
        using var game = NewGame();
        var controls = game.Build.ToolsControls;
        // There is one control per ToolType value, and no tool is selected at start.
        Assert.Equal(Enum.GetValues(typeof(ToolType)).Length, controls.Count);
        Assert.IsType<WheelControl>(controls[ToolType.BigWheel]);
        // The Sensor's control is a MultiblockControl whose prefab carries the Sensor type itself.
        Assert.Equal(ToolType.Sensor, ((MultiblockControl)controls[ToolType.Sensor]).Prefab.GetComponent<MultiBlock>().ItemType);
        Assert.Equal(ToolType.Nothing, game.Build.SelectedTool);
    }

    [Fact]
    public void BarAndMouseWheelChooseTheTool()
    {
        using var game = NewGame();
        game.Run("click InventoryButton", "click InventorySlot#24", "click AddToQuickAccessButton", "click InventorySlot#25", "click AddToQuickAccessButton");
        var steps = new[] { "wait 1", "click QuickSlot1", "scroll 1", "scroll -1", "scroll -1", "click QuickSlot2", "scroll -1", "scroll 1", "click QuickSlot1", "click InventoryQuickSlot1" };
        // This Select is lazy: each step runs only as Assert.Equal walks the sequence, and the
        // tool is read right after it.
        var tools = steps.Select(step =>
        {
            game.Run(step);
            return game.Build.SelectedTool;
        });
        // Trace: wait 1 already gives Bearing and QuickSlot1 gives Wheel. Scroll 1 goes on to
        // BigWheel, and scroll -1 goes back to Wheel and then Bearing. QuickSlot2 gives Nothing.
        // From Nothing, scroll -1 gives Connector and scroll 1 returns to Nothing. QuickSlot1
        // gives Wheel, and InventoryQuickSlot1 gives Nothing.
        Assert.Equal(new[] { ToolType.Bearing, ToolType.Wheel, ToolType.BigWheel, ToolType.Wheel, ToolType.Bearing, ToolType.Nothing, ToolType.Connector, ToolType.Nothing, ToolType.Wheel, ToolType.Nothing }, tools);
    }

    [Fact]
    public void InventoryShowsAndAddsItems()
    {
        using var game = NewGame();
        // After slot 36 is clicked, the item name is still empty.
        game.Run("click InventoryButton", "click InventorySlot#36");
        Assert.True(Shown("InventoryPopup") && Shown("PopupDarkBack"));
        Assert.Equal(36, EngineHost.AllSceneObjects().Count(o => o.name == "InventorySlot"));
        Assert.Equal("", On<Text>("ItemName").text);
        // With slot 25 chosen, Credits prints an OpenURL to the credits link, and the panel shows
        // the Wheel's name, description and credit.
        Assert.Contains("OpenURL: " + Consts.DMCreditsUrl, Printed(game, "click InventorySlot#25", "click CreditsButton"));
        Assert.Equal("Wheel", On<Text>("ItemName").text);
        Assert.Equal("A Wheel for your machines.", On<Text>("ItemDescription").text);
        Assert.Equal(Consts.DMCreditsText, On<Text>("ItemCredit").text);
        // Slot numbers count from 1 while Items counts from 0. A second click on slot 25 puts
        // Items[24]'s icon into QuickSlot0.
        game.Run("click InventorySlot#25");
        Assert.Same(Object.FindObjectOfType<Inventory>().Items[24].Icon, On<Image>("QuickSlot0").sprite);
        game.Run("click InventoryQuickSlot0");
        Assert.Null(On<Image>("QuickSlot0").sprite);
        // Closing the inventory prints an interstitial ad and hides both the popup and the dark
        // backdrop.
        Assert.Contains("Ads: interstitial", Printed(game, "click CloseInventoryButton"));
        Assert.False(Shown("InventoryPopup") || Shown("PopupDarkBack"));
    }

    [Fact]
    public void PartsSnapJoinRootsAndHingeOnBearings()
    {
        using var game = NewGame();
        // A block put on the ground is grounded and belongs to the root tagged Terrain.
        var a = game.PutOnGround(ToolType.WoodBlock, 0, 0);
        Assert.True(a.IsGrounded && a.Root.tag == "Terrain");
        Use(game, ToolType.WoodBlock, Top(0, 0));
        game.PutOnGround(ToolType.Engine, 1, 1);
        game.PutOnGround(ToolType.DriverSeat, -1, 1);
        // Bearings go on three faces of block a: the right face at x 0.5, the back face at z 0 and
        // the left face at x 0.
        var atLeft = Face(0, 0.25f, 0.25f, right);
        Select(game, 24);
        Press(game, Face(0.5f, 0.25f, 0.25f, left));
        Press(game, Face(0.25f, 0.25f, 0, forward));
        Press(game, atLeft);
        // The engine is wired to the back bearing and the seat to the left one, while the right
        // bearing stays unwired.
        Wire(game, Top(1, 1), Face(0.25f, 0.25f, 0, forward));
        Wire(game, Top(-1, 1), atLeft);
        // Blocks go on the left and right bearings, a glass block on the engine, a block on top of
        // the right-hand block, and another on the back bearing.
        Use(game, ToolType.WoodBlock, atLeft);
        Use(game, ToolType.GlassBlock, Top(1, 1));
        Use(game, ToolType.WoodBlock, Face(0.5f, 0.25f, 0.25f, left));
        Use(game, ToolType.WoodBlock, Face(0.75f, 0.5f, 0.25f, down));
        Use(game, ToolType.WoodBlock, Face(0.25f, 0.25f, 0, forward));

        // The stacked block shares a's root but is not grounded, and the glass block on the engine
        // joins the same root.
        var onBlock = At<MultiBlock>(0.25f, 0.75f, 0.25f);
        Assert.True(onBlock.Root == a.Root && !onBlock.IsGrounded);
        Assert.Same(a.Root, At<MultiBlock>(1.25f, 0.75f, 1.25f).Root);
        // The right bearing's body holds two blocks, hence mass 2. Its joint is a's
        // RightBearingJoint and turns only about x, with the neutral drive.
        var hinged = At<MultiBlock>(0.75f, 0.25f, 0.25f).Root;
        Assert.Same(At<MultiBlock>(0.75f, 0.25f, 0.25f), hinged.MultiblockAttachedToBearing);
        Assert.Equal(2f, hinged.GetComponent<Rigidbody>().mass);
        var joint = hinged.GetComponent<ConfigurableJoint>();
        Assert.Same(joint, a.Blocks[0].RightBearingJoint);
        Assert.Equal((Free, Locked, Locked, Locked), (joint.angularXMotion, joint.angularYMotion, joint.angularZMotion, joint.xMotion));
        Assert.Equal(Consts.EngineNeutralDrive, joint.angularXDrive);
        // The back bearing, wired to the engine, turns about z under EngineOnDrive. The left one,
        // wired to the seat, turns about x under ControlledBySeatDrive.
        var driven = At<MultiBlock>(0.25f, 0.25f, -0.25f).Root.GetComponent<ConfigurableJoint>();
        Assert.Equal((Free, Consts.EngineOnDrive), (driven.angularZMotion, driven.angularYZDrive));
        var steered = At<MultiBlock>(-0.25f, 0.25f, 0.25f).Root.GetComponent<ConfigurableJoint>();
        Assert.Equal((Free, Consts.ControlledBySeatDrive), (steered.angularXMotion, steered.angularXDrive));
    }

    [Fact]
    public void BearingGoesOnFreeFaces()
    {
        using var game = NewGame();
        var block = game.PutOnGround(ToolType.WoodBlock, 0, 0).Blocks[0];
        game.PutOnGround(ToolType.Engine, 2, 0);
        Select(game, 24);
        // The same back face is aimed at twice, then the engine twice. Only two bearings result:
        // the first on the block's back face at (0.25, 0.25, 0), and one on an Up face.
        Press(game, Face(0.25f, 0.25f, 0, forward));
        Press(game, Face(0.25f, 0.25f, 0, forward));
        Press(game, Face(2.25f, 0.5f, 0.45f, down));
        Press(game, Top(2, 0));
        var bearings = Object.FindObjectsOfType<Bearing>();
        Assert.Equal(2, bearings.Length);
        Assert.Same(block, bearings[0].ParentBlock);
        Assert.Equal(Side.Back, bearings[0].Side);
        Assert.True(new Vector3(0.25f, 0.25f, 0) == bearings[0].transform.position);
        Assert.Equal(Side.Up, bearings[1].Side);
    }

    [Fact]
    public void WheelGoesOnBlocksAndBearings()
    {
        using var game = NewGame();
        var block = game.PutOnGround(ToolType.WoodBlock, 0, 0).Blocks[0];
        Select(game, 24);
        // A bearing goes on the left face at x 0. Then one wheel goes straight on the right face
        // at x 0.5 and another on the bearing.
        Press(game, Face(0, 0.25f, 0.25f, right));
        Select(game, 25);
        Press(game, Face(0.5f, 0.25f, 0.25f, left));
        Press(game, Face(0, 0.25f, 0.25f, right));
        // A wheel on a block hangs from the block itself. A wheel on a bearing hangs from its own
        // body with WheelMass, held by the block's LeftBearingJoint and turning about x but not z.
        Assert.Same(block.transform, At<Wheel>(0.75f, 0.25f, 0.25f).RootObject.transform.parent);
        var body = At<Wheel>(-0.25f, 0.25f, 0.25f).RootObject.transform.parent;
        Assert.Equal(Consts.WheelMass, body.GetComponent<Rigidbody>().mass);
        var joint = body.GetComponent<ConfigurableJoint>();
        Assert.Same(joint, block.LeftBearingJoint);
        Assert.Equal((Free, Locked), (joint.angularXMotion, joint.angularZMotion));
    }

    [Fact]
    public void DeleteRemovesPartsAndSplitsRoots()
    {
        using var game = NewGame();
        // Two stacked blocks stand on (0, 0), with bearings on both back faces and a wheel on the
        // upper block's right side. The engine is wired to both bearings, and the switch to the
        // engine.
        var low = game.PutOnGround(ToolType.WoodBlock, 0, 0);
        Use(game, ToolType.WoodBlock, Top(0, 0));
        var high = At<Block>(0.25f, 0.75f, 0.25f);
        var engine = game.PutOnGround(ToolType.Engine, 2, 0);
        var switcher = game.PutOnGround(ToolType.Switch, 3, 0).GetComponent<Switcher>();
        var back = Face(0.25f, 0.75f, 0, forward);
        var lowBack = Face(0.25f, 0.25f, 0, forward);
        var side = Face(0.5f, 0.75f, 0.25f, left);
        Select(game, 24);
        Press(game, back);
        Press(game, lowBack);
        Select(game, 25);
        Press(game, side);
        Wire(game, Top(2, 0), back);
        Wire(game, Top(2, 0), lowBack);
        Wire(game, Top(3, 0), Top(2, 0));
        var bearing = high.BackBearing.GetComponentInChildren<Bearing>();
        var bearings = engine.GetComponent<Engine>().Bearings;
        Assert.Equal(2, bearings.Count);

        // Driven parts first: a bearing, a block holding a bearing, the engine.
        Press(game, back, "DeleteButton");
        // Deleting a bearing also drops it from the engine's list and clears the block's
        // BackBearing.
        Assert.True(bearing == null && high.BackBearing == null);
        Assert.Single(bearings);
        // Deleting the lower block takes its bearing too, leaving the engine none, and the upper
        // block ends up in a root named object.
        Press(game, Face(0, 0.25f, 0.25f, right), "DeleteButton");
        Assert.True(low == null && bearings.Count == 0);
        Assert.Equal("object", high.Root.name);
        Press(game, Top(2, 0), "DeleteButton");
        // Deleting the engine removes it from the switch and removes every wire line.
        Assert.True(engine == null && switcher.Engines.Count == 0);
        Assert.Empty(Object.FindObjectsOfType<LineRenderer>());
        Press(game, side, "DeleteButton");
        Assert.Empty(Object.FindObjectsOfType<Wheel>());
        // Aiming from (0, 3, 0) straight up hits nothing and prints cant delete air.
        Assert.Contains("cant delete air", Printed(game, "look 0 3 0 0 1 0", "click DeleteButton"));
    }

    [Fact]
    public void Connector_LinksPairsInTheAcceptedOrder()
    {
        using var game = NewGame();
        var engine = game.PutOnGround(ToolType.Engine, 0, 0).Connection;
        var seat = game.PutOnGround(ToolType.DriverSeat, 1, 0).Connection;
        var switcher = game.PutOnGround(ToolType.Switch, 2, 0).Connection;
        game.PutOnGround(ToolType.WoodBlock, 3, 0);
        var atBearing = Face(3.5f, 0.25f, 0.25f, left);
        Select(game, 24);
        Press(game, atBearing);
        // Wiring the bearing to the engine makes the bearing the engine's outgoing link and prints
        // connect from Bearing.
        Wire(game, atBearing, Top(0, 0));
        var bearing = engine.OtherConnections.Single();
        Assert.Same(bearing, engine.OutgoingConnections.Single().Connection);
        Assert.True(bearing.IsBearingAndConnectedToEngine);
        Assert.Contains("connect from Bearing", game.Text);

        // The switch-to-bearing pair leaves the switch with no links.
        Press(game, Top(2, 0));
        Press(game, atBearing);
        Assert.Empty(switcher.OtherConnections);
        // Engine then seat, then seat then engine: the seat ends with one outgoing link, to the
        // engine, and the engine with two links.
        Press(game, Top(0, 0));
        Press(game, Top(1, 0));
        Press(game, Top(1, 0));
        Press(game, Top(0, 0));
        Assert.Same(engine, seat.OutgoingConnections.Single().Connection);
        Assert.Equal(2, engine.OtherConnections.Count);
    }

    [Fact]
    public void EngineSetupSetsMaxSpeed()
    {
        using var game = NewGame();
        var engine = game.PutOnGround(ToolType.Engine, 0, 0).GetComponent<Engine>();
        Press(game, Top(0, 0), "EngineSetupButton");
        Assert.True(Shown("EngineSetupPopup") && Shown("PopupDarkBack"));
        // X, X, Z leave a maximum speed of 11, also shown as text. Q closes the popup and its
        // backdrop.
        game.Run("key X", "key X", "key Z");
        Assert.Equal(11f, engine.MaxSpeed);
        Assert.Equal("11", On<Text>("EngineSpeedText").text);
        game.Run("key Q");
        Assert.False(Shown("EngineSetupPopup") || Shown("PopupDarkBack"));
    }

    [Fact]
    public void JetEngineSetupSetsMaxForce()
    {
        using var game = NewGame();
        var jet = game.PutOnGround(ToolType.JetEngine, 0, 0).GetComponent<JetEngine>();
        Press(game, Top(0, 0), "JetEngineSetupButton");
        Assert.True(Shown("JetEngineSetupPopup") && Shown("PopupDarkBack"));
        // One Z leaves a maximum force of 9.
        game.Run("key Z");
        Assert.Equal(9f, jet.MaxForce);
        Assert.Equal("9", On<Text>("JetEngineForceText").text);
        game.Run("click CloseJetEngineSetupButton");
        Assert.False(Shown("JetEngineSetupPopup") || Shown("PopupDarkBack"));
    }

    [Fact]
    public void SensorSetupSetsDistanceAndMode()
    {
        using var game = NewGame();
        var sensor = game.PutOnGround(ToolType.Sensor, 0, 0).GetComponent<Sensor>();
        Press(game, Top(0, 0), "SensorSetupButton");
        // The sensor starts at distance 1 in BUTTON mode. Two X presses give 3, and the mode
        // button switches to SWITCHER.
        Assert.Equal("1", On<Text>("SensorDistanceText").text);
        Assert.Equal("BUTTON", On<Text>("SensorModeText").text);
        game.Run("key X", "key X", "click SensorModeButton");
        Assert.Equal(3, sensor.RayLength);
        Assert.Equal("3", On<Text>("SensorDistanceText").text);
        Assert.Equal("SWITCHER", On<Text>("SensorModeText").text);
        // Three Z presses from 3 stop at 1, not 0, so the distance does not drop below 1.
        game.Run("key Z", "key Z", "key Z");
        Assert.Equal(1, sensor.RayLength);
        game.Run("key Q");
        Assert.False(Shown("SensorSetupPopup"));
    }
}
