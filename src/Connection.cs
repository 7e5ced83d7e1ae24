using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wiring end of a part: the links it drives (outgoing), the links that drive it (incoming),
/// and every linked part in OtherConnections.
/// </summary>
public class Connection : MonoBehaviour
{
    public ToolType Type;
    public GameObject MainObject;
    public Guid GUID = Guid.Empty;
    public List<ConnectionLinerendererCombination> OutgoingConnections = new List<ConnectionLinerendererCombination>();
    public List<ConnectionLinerendererCombination> IncomingConnections = new List<ConnectionLinerendererCombination>();
    public List<Connection> OtherConnections = new List<Connection>();
    public bool IsBearingAndConnectedToEngine;
    public bool IsBearingAndConnectedToSeat;

    void Awake()
    {
        // Keeps a loaded id and only generates one for a fresh part, as Root does.
        if (GUID == Guid.Empty)
        {
            GUID = Guid.NewGuid();
        }
    }
}
