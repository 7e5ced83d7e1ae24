using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scenes with the player's commands, in a data folder of its own, and keeps
/// what the game printed.
/// </summary>
public class TestGame : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
    public readonly StringWriter Output = new StringWriter();
    public readonly Commands Commands;
    private readonly TextWriter _console = Console.Out;

    public TestGame()
    {
        Directory.CreateDirectory(DataPath);
        Console.SetOut(Output);
        Commands = new Commands(DataPath, Output);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Directory.Delete(DataPath, true);
    }

    public void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Commands.Execute(line);
        }
    }

    /// <summary>
    /// Play, New, BigWorld, Create: the game scene with an empty world of that name.
    /// </summary>
    public void NewWorld(string name = "car")
    {
        Run("click PlayButton", "click NewButton", "click BigWorldButton", "type GameNameInput " + name, "click CreateButton", "wait 3");
    }

    public BuildController Build
    {
        get { return UnityEngine.Object.FindObjectOfType<BuildController>(); }
    }

    public void Look(Vector3 position, Vector3 direction)
    {
        Run(FormattableString.Invariant($"look {position.x} {position.y} {position.z} {direction.x} {direction.y} {direction.z}"));
    }

    /// <summary>
    /// Aims for one physics step and uses the tool's control as the Place button would. Block
    /// tools are used past OnEnter, whose identifier check quits.
    /// </summary>
    public void Use(ToolType tool, Vector3 position, Vector3 direction)
    {
        Look(position, direction);
        var control = Build.ToolsControls[tool];
        control.OnFixedUpdate();
        Run("wait 1");
        control.OnUse();
        Run("wait 1");
    }

    /// <summary>
    /// A block put on the terrain cell whose lower corner is (x, 0, z), aimed at from above.
    /// </summary>
    public MultiBlock PutOnGround(ToolType tool, float x, float z)
    {
        Use(tool, new Vector3(x + 0.25f, 3, z + 0.25f), Vector3.down);
        return AllAt<MultiBlock>(new Vector3(x + 0.25f, 0.25f, z + 0.25f)).Single();
    }

    public static T[] AllAt<T>(Vector3 position) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.transform.position == position).ToArray();
    }

    public string Text
    {
        get { return Output.ToString(); }
    }
}
