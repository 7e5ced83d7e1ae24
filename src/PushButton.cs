/*
 * The engine levels are driven from two places. The IsOn setter zeroes them once when the button
 * is released, and FixedUpdate puts them back to full every physics step while the button is on.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Held-down switch: runs its engines at full power while on, and stops them when released.
/// </summary>
public class PushButton : MonoBehaviour
{
    [SerializeField]
    private bool _isOn;
    public bool IsOn
    {
        get
        {
            return _isOn;
        }
        set
        {
            _isOn = value;
            // Turning the button on changes nothing here; the engines get full power at the next
            // FixedUpdate.
            if (!value)
            {
                for (var i = 0; i < Engines.Count; ++i)
                {
                    // An engine with IsInputConnected false overwrites this with MaxSpeed in its
                    // own FixedUpdate, so this stop only holds for engines with input linked.
                    Engines[i].CurrentSpeed = 0f;
                }

                for (var i = 0; i < JetEngines.Count; ++i)
                {
                    JetEngines[i].CurrentForce = 0f;
                }
            }
        }
    }

    public TextMesh IndexText;

    public List<Engine> Engines = new List<Engine>();

    public List<JetEngine> JetEngines = new List<JetEngine>();

    [SerializeField]
    private int _index;
    public int Index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
            // An index of -1 means no index and shows empty text. IndexText must be assigned, or
            // this setter throws.
            IndexText.text = _index != -1 ? _index.ToString() : string.Empty;
        }
    }

    public void FixedUpdate()
    {
        if (IsOn)
        {
            for (var i = 0; i < Engines.Count; ++i)
            {
                Engines[i].CurrentSpeed = Engines[i].MaxSpeed;
            }

            for (var i = 0; i < JetEngines.Count; ++i)
            {
                JetEngines[i].CurrentForce = JetEngines[i].MaxForce;
            }
        }
    }
}
