/*
 * Extends TestGame with placing helpers that aim the tool from two units out along a face back
 * toward a piece, and supplies a base class that opens a new world for every test. RootTests
 * checks how roots split, empty and refuse pieces after deletes and puts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Puts parts against a piece's face (on its bearing, if any) as the player aims.
/// </summary>
public static class PartRig
{
    /// <summary>
    /// Looked up on every call, so it follows whichever GameController the current scene holds.
    /// </summary>
    public static ItemsConnector Connector
    {
        get { return Object.FindObjectOfType<GameController>().ItemsConnector; }
    }

    /// <summary>
    /// The new bearing is found by asking the block's first Block for its bearing at the face
    /// point, one unit out along side.
    /// </summary>
    public static Bearing PutBearing(this TestGame game, MultiBlock block, Vector3 side)
    {
        var at = block.transform.position;
        game.Use(ToolType.Bearing, at + side * 2, -side);
        return block.Blocks[0].GetBearing(at + side).GetComponentInChildren<Bearing>();
    }

    public static MultiBlock Put(this TestGame game, ToolType tool, MultiBlock block, Vector3 side)
    {
        var at = block.transform.position;
        game.Use(tool, at + side * 2, -side);
        // Single throws unless exactly one piece sits half a unit out along side, so a failed or
        // doubled placement fails the test.
        return TestGame.AllAt<MultiBlock>(at + side * 0.5f).Single();
    }

    public static Connection Wire(Bearing bearing)
    {
        // The Connection is found under the bearing's parent, not on the bearing itself.
        return bearing.transform.parent.GetComponentInChildren<Connection>();
    }

    public static void Delete(this TestGame game, MultiBlock piece, Vector3 side)
    {
        game.Look(piece.transform.position + side * 2, -side);
        game.Build.Delete();
        // The wait lets the removal and any split finish before the caller asserts.
        game.Run("wait 1");
    }
}

/// <summary>
/// Each test starts in a new world of the game scene.
/// </summary>
public abstract class NewWorldTest : System.IDisposable
{
    protected readonly TestGame _game = new TestGame();

    /// <summary>
    /// xUnit builds a fresh instance for each test, so every test starts in its own new world and
    /// is disposed afterwards.
    /// </summary>
    protected NewWorldTest()
    {
        _game.NewWorld();
    }

    public void Dispose()
    {
        _game.Dispose();
    }
}

public class RootTests : NewWorldTest
{
    [Fact]
    public void DeletingSplitsOffTheCutPartAndAnEmptiedBodyGoesButTheTerrainStays()
    {
        // The chain is a ground block, a bearing, then three blocks on a separate body. Removing
        // the middle block leaves first on the old body and moves last to a new root, each with
        // mass 1. Deleting last then empties that root so it is destroyed, while the emptied
        // terrain root survives.
        var ground = _game.PutOnGround(ToolType.WoodBlock, 0, 0);
        _game.PutBearing(ground, Vector3.right);
        var first = _game.Put(ToolType.WoodBlock, ground, Vector3.right);
        var middle = _game.Put(ToolType.WoodBlock, first, Vector3.right);
        var last = _game.Put(ToolType.WoodBlock, middle, Vector3.right);
        var body = first.Root;
        var terrain = ground.Root;
        _game.Delete(middle, Vector3.up);
        Assert.True(middle == null);
        Assert.Equal(1f, body.GetComponent<Rigidbody>().mass);
        var split = last.Blocks[0].Root;
        Assert.True(split != body && split == last.Root && split.transform == last.transform.parent);
        Assert.Equal(1f, split.GetComponent<Rigidbody>().mass);
        _game.Delete(last, Vector3.up);
        Assert.True(split == null);
        _game.Delete(ground, Vector3.left);
        Assert.True(terrain != null && terrain.GetMatrix().Count == 0);
    }

    [Fact]
    public void PutRefusesAMultiblockWithAnOccupiedCell()
    {
        var block = _game.PutOnGround(ToolType.WoodBlock, 0, 0);
        var root = block.Root;
        // The copy's extra Block lies in the original's cell, so Put destroys the whole piece and
        // the matrix keeps only the original block.
        var piece = Object.Instantiate(block, block.transform.position + Vector3.right * 0.5f, Quaternion.identity, root.transform);
        var second = new GameObject("Block").AddComponent<Block>();
        second.transform.position = block.transform.position;
        piece.Blocks.Add(second);
        root.Put(piece);
        _game.Run("wait 1");
        Assert.True(piece == null);
        Assert.Same(block.Blocks[0], root.GetMatrix().Values.Single());
    }

    [Fact]
    public void APieceGoesOnlyOnAFaceThatConnects()
    {
        var engine = _game.PutOnGround(ToolType.Engine, 0, 0);
        // Because the top face no longer connects, a block aimed at it is not added.
        engine.Blocks[0].ConnectsUp = false;
        _game.Use(ToolType.WoodBlock, engine.transform.position + Vector3.up * 2, Vector3.down);
        Assert.Single(engine.Root.GetMatrix());
    }

    [Fact]
    public void ABlockToolQuitsForAForeignIdentifier()
    {
        // Scrolling back one tool from Bearing must land on RailsLine and request a quit.
        _game.Build.Change(ToolType.Bearing);
        Assert.False(EngineHost.QuitRequested);
        _game.Run("scroll -1");
        Assert.Equal(ToolType.RailsLine, _game.Build.SelectedTool);
        Assert.True(EngineHost.QuitRequested);
    }
}
