/*
 * Drives the game from typed text. The constructor resets the engine host, registers the scene
 * builders and loads the menu. Execute then maps each line to a UI click, text entry, held key or
 * touch, scroll, camera placement, wait or state query. Each input command runs at least one frame
 * so the game reacts before the next line comes in. Held inputs are pressed, kept down for a given
 * number of frames and then released. Find resolves object names for click, type and show, and
 * Frames stops running frames as soon as the game asks to quit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns typed lines into the player's input and runs the frames that follow each of them.
/// </summary>
public class Commands
{
    private readonly TextWriter _output;

    public Commands(string dataPath, TextWriter output)
    {
        _output = output;
        // The host is reset and configured first, and the scene builders are registered before the
        // menu is loaded by name. The single frame lets the freshly loaded menu run once before
        // any command.
        EngineHost.Reset();
        EngineHost.DataPath = dataPath;
        EngineHost.Version = Scenes.Version;
        Scenes.Register();
        SceneManager.LoadScene(Consts.MenuScene);
        Frames(1);
    }

    public bool Quit
    {
        get { return EngineHost.QuitRequested; }
    }

    public void Execute(string line)
    {
        // Splitting on spaces and dropping empty entries collapses runs of spaces. So "type
        // GameNameInput  My  World" enters "My World".
        var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        switch (words[0])
        {
            case "click":
                // click and type match only active objects, so a hidden button cannot be pressed.
                // A missing name or argument throws to the caller.
                Find(words[1], true).GetComponent<Button>().onClick.Invoke();
                Frames(1);
                break;
            case "type":
                Find(words[1], true).GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
                Frames(1);
                break;
            case "key":
                // For "key W 3" the key is down for 3 frames, then it is released and one more
                // frame runs, 4 frames in all.
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
                EngineHost.SetKey(key, true);
                Frames(Count(words, 2));
                EngineHost.SetKey(key, false);
                Frames(1);
                break;
            case "touch":
                TCKInput.SetTouch(words[1], true);
                Frames(Count(words, 2));
                TCKInput.SetTouch(words[1], false);
                Frames(1);
                break;
            case "scroll":
                EngineHost.SetScroll(Number(words[1]));
                Frames(1);
                break;
            case "look":
                var camera = UnityEngine.Object.FindObjectOfType<BuildController>().transform;
                // look needs seven words: the command, then position x y z, then a direction x y z
                // to face, with world up kept as up.
                camera.position = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                camera.rotation = Quaternion.LookRotation(new Vector3(Number(words[4]), Number(words[5]), Number(words[6])), Vector3.up);
                Frames(1);
                break;
            case "wait":
                Frames(Count(words, 1));
                break;
            case "show":
                // show also matches inactive objects. It reports their Text if they have one, and
                // otherwise whether they are active in the hierarchy.
                var shown = Find(words[1], false);
                var text = shown.GetComponent<Text>();
                _output.WriteLine(words[1] + ": " + (text != null ? text.text : shown.activeInHierarchy ? "active" : "inactive"));
                break;
            default:
                _output.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>
    /// NAME or NAME#N: the N-th object of that name (from 1) in hierarchy order.
    /// </summary>
    public static GameObject Find(string name, bool activeOnly)
    {
        var parts = name.Split('#');
        // "QuickSlot#2" gives index 2, so one match is skipped and the second is returned. A plain
        // name gives index 1.
        var index = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        var found = EngineHost.AllSceneObjects()
            .Where(o => o.name == parts[0] && (!activeOnly || o.activeInHierarchy))
            .Skip(index - 1)
            .FirstOrDefault();
        if (found == null)
        {
            throw new ArgumentException("no " + (activeOnly ? "active " : "") + "object " + name);
        }
        return found;
    }

    public void Frames(int count)
    {
        // Checking the quit flag on each pass means that no frame runs after a quit request, even
        // if the count is not used up.
        for (var i = 0; i < count && !EngineHost.QuitRequested; i++)
        {
            EngineHost.RunFrame();
        }
    }

    private static int Count(string[] words, int index)
    {
        // A missing count means one frame: "wait" runs 1 frame and "wait 10" runs 10.
        return words.Length > index ? int.Parse(words[index]) : 1;
    }

    private static float Number(string word)
    {
        // The invariant culture makes "0.5" parse the same way whatever the system locale is.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
