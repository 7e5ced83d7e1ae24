/*
 * Builds a small vehicle, saves it, reloads it through the menu and saves again. It checks that
 * bodies, bearing joints, controller roles, wires and the switch state survive, and that the
 * second save matches the first text exactly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveLoadTests : NewWorldTest
{
    /// <summary>
    /// Single fails unless exactly one bearing sits at that point; its wire is found through
    /// PartRig.Wire.
    /// </summary>
    private static Connection BearingConnection(Vector3 position)
    {
        return PartRig.Wire(TestGame.AllAt<Bearing>(position).Single());
    }

    [Fact]
    public void SavedWorldLoadsThroughTheMenuAndSavesTheSame()
    {
        var block = _game.PutOnGround(ToolType.WoodBlock, 0, 0).Blocks[0];
        var front = new Vector3(0.25f, 0.25f, 2);
        var back = new Vector3(0.25f, 0.25f, -1.5f);
        // Bearings go on the block's front and back faces, and the block placed on each one
        // becomes its own body held by a joint.
        _game.Use(ToolType.Bearing, front, Vector3.back);
        _game.Use(ToolType.Bearing, back, Vector3.forward);
        _game.Use(ToolType.WoodBlock, front, Vector3.back);
        _game.Use(ToolType.WoodBlock, back, Vector3.forward);
        var engine = _game.PutOnGround(ToolType.Engine, 2, 0).Connection;
        var seat = _game.PutOnGround(ToolType.DriverSeat, 4, 0).Connection;
        var toggle = _game.PutOnGround(ToolType.Switch, 6, 0).Connection;
        var connector = PartRig.Connector;
        // There are four links: the engine to one bearing, the seat to the other, and the switch
        // to both. Each link draws one LineRenderer, which gives the count of 4.
        connector.Connect(engine, BearingConnection(new Vector3(0.25f, 0.25f, 0.5f)));
        connector.Connect(seat, BearingConnection(new Vector3(0.25f, 0.25f, 0)));
        connector.Connect(toggle, engine);
        connector.Connect(toggle, seat);
        // Aiming down at the switch lets the toggle button turn it on, so its saved state is on.
        _game.Look(new Vector3(6.25f, 2, 0.25f), Vector3.down);
        _game.Run("click ToggleSwitcherButton", "wait 1");
        Assert.NotNull(block.ForwardBearingJoint);
        Assert.NotNull(block.BackBearingJoint);
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<LineRenderer>().Length);

        _game.Run("click SaveButton", "wait 2");
        // The save file's path comes from the name "car" and the current saver version.
        var path = SaveManager.PathFromSaveName("car", SaveManager.SAVER_VERSION);
        var saved = File.ReadAllText(path);

        SceneManager.LoadScene(Consts.MenuScene);
        _game.Run("wait 1", "click PlayButton", "click LoadButton", "wait 2", "click SlotButton", "wait 3");
        Assert.Equal(Consts.GameLevelName, SceneManager.GetActiveScene().name);
        // The two bearing bodies are the roots named "object". Each keeps the piece on its bearing
        // and holds one of the loaded block's two joints.
        var bodies = UnityEngine.Object.FindObjectsOfType<Root>().Where(r => r.name == "object").ToArray();
        Assert.Equal(2, bodies.Length);
        Assert.All(bodies, r => Assert.NotNull(r.MultiblockAttachedToBearing));
        var loaded = TestGame.AllAt<Block>(new Vector3(0.25f, 0.25f, 0.25f)).Single();
        var joints = bodies.Select(r => r.GetComponent<ConfigurableJoint>()).ToArray();
        Assert.Contains(loaded.ForwardBearingJoint, joints);
        Assert.Contains(loaded.BackBearingJoint, joints);
        Assert.NotSame(loaded.ForwardBearingJoint, loaded.BackBearingJoint);
        var bearings = UnityEngine.Object.FindObjectsOfType<Bearing>();
        Assert.Equal(2, bearings.Length);
        Assert.Single(bearings, b => b.IsControlledByEngine && b.ParentBlock == loaded);
        Assert.Single(bearings, b => b.IsControlledBySeat && b.ParentBlock == loaded);
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<LineRenderer>().Length);
        var loadedSwitch = UnityEngine.Object.FindObjectOfType<Switcher>();
        Assert.True(loadedSwitch.IsOn);
        Assert.Equal(2, loadedSwitch.GetComponent<Connection>().OutgoingConnections.Count);

        _game.Run("click SaveButton", "wait 2");
        // An identical second save shows that loading restores everything that saving writes.
        Assert.Equal(saved, File.ReadAllText(path));
    }
}
