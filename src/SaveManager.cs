/*
 * Writes the current level to a JSON text file in the persistent data folder and rebuilds the
 * level from such a file. SaveGame walks the ground root and every top-level scene object named
 * "object", turning each root's block matrix into multiblock, bearing, joint and connection
 * records that refer to each other by GUID strings. Loading takes two calls. LoadGame reads and
 * checks the file, stores it in LevelSaveDeserialized and starts the map load. BuildLevel then
 * needs GroundRoot, Player and QuickAccess set, and recreates roots, joints, bearing links, wiring
 * and part state in that order. The static helpers convert between save names and file paths.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveManager
{
    /// <summary>
    /// Written into each save and into its file name. LoadGame refuses files with another version,
    /// and the save searches list only files of this version.
    /// </summary>
    public const int SAVER_VERSION = Consts.LevelSaverVersion;
    /// <summary>
    /// Part of the file name, not its extension: files are named
    /// &lt;save&gt;_&lt;version&gt;_sss.txt.
    /// </summary>
    public const string SAVE_EXTENSION = "sss";

    private static SaveManager _instance;

    /// <summary>
    /// The ground root is rebuilt in place. From the save it only gets its GUID and its contents,
    /// never a pose, Rigidbody or joint.
    /// </summary>
    public Root GroundRoot;

    public Transform DynamicParent;

    /// <summary>
    /// LoadGame sets this from the path it opened, so saving afterwards writes back to the same
    /// file.
    /// </summary>
    public string SaveName;
    public string MapName;
    public Transform Player;
    public QuickAccess QuickAccess;

    /// <summary>
    /// Set by LoadGame once a file has passed the version check.
    /// </summary>
    public bool Load;
    public LevelSave LevelSaveDeserialized;

    /// <summary>
    /// Created lazily on first access, which also installs the process-wide JsonConvert default
    /// settings. JsonConvert calls made before that use Newtonsoft's own defaults.
    /// </summary>
    public static SaveManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SaveManager();

                // With IgnoreSerializableAttribute turned off, [Serializable] types such as the
                // save records are serialized by their fields. Reference loops are skipped instead
                // of throwing.
                var settings = new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        IgnoreSerializableAttribute = false
                    }
                };
                // The dictionary converter writes dictionaries as key/value arrays, so non-string
                // keys round-trip.
                settings.Converters.Add(new DictionaryJsonConverter());
                settings.Converters.Add(new PointToStringConverter());
                JsonConvert.DefaultSettings = () => settings;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Needs Player, QuickAccess and GroundRoot to be set. The file is written only after the whole
    /// level has been collected.
    /// </summary>
    public void SaveGame()
    {
        LevelSave level = new LevelSave();
        level.Version = SAVER_VERSION;
        level.MapName = MapName;
        level.PlayerPosition = Player.position;
        level.PlayerRotation = Player.rotation;
        // Copied into a new list so the save holds the slots as they are at this moment.
        level.QuickAccess = new List<int>(QuickAccess.Items);

        level.GroundRoot = SaveRoot(GroundRoot);

        var rootobjects = SceneManager.GetActiveScene().GetRootGameObjects();

        foreach (var rootObject in rootobjects)
        {
            // Dynamic roots are found as top-level scene objects named "object" that carry a Root.
            // BuildLevel creates them with that name and no parent, so loaded roots are found
            // again on the next save.
            if (rootObject.name == "object")
            {
                var root = rootObject.GetComponent<Root>();
                if (root)
                    level.DynamicRoots.Add(SaveDynamicRoot(root));
            }
        }
        // SerializeObject uses the default settings installed by Instance.
        string data = JsonConvert.SerializeObject(level, Formatting.Indented);
        // Example with version 3 and SaveName "car": <persistentDataPath>/car_3_sss.txt, which
        // FindSaves and SaveNameFromPath turn back into "car".
        var path = Application.persistentDataPath + "/" + SaveName + "_" + SAVER_VERSION + "_" + SAVE_EXTENSION + ".txt";
        Debug.Log("save path: " + path);
        System.IO.File.WriteAllText(path, data);
    }

    /// <summary>
    /// Walks every point of the root's block matrix to collect its distinct multiblocks and its
    /// bearings. It then writes a record for each multiblock whose ItemType appears in the switch
    /// below.
    /// </summary>
    private RootSave SaveRoot(Root root)
    {
        var rootsave = new RootSave();
        rootsave.GUID = root.GUID.ToString();
        rootsave.Multiblocks = new List<MultiblockSave>();

        Root.PointBlockDictionary matrix = root.GetMatrix();
        List<MultiBlock> multiblocks = new List<MultiBlock>();
        foreach (var point in matrix.Keys)
        {
            var block = matrix[point];
            // Several points can share one multiblock; the Contains check keeps each multiblock
            // only once.
            if (block.MultiBlock != null && multiblocks.Contains(block.MultiBlock) == false)
                multiblocks.Add(block.MultiBlock);

            // Each of the six sides is checked separately, so one block can add up to six bearing
            // records.
            if(block.BackBearing)
            {
                AddBearing(block.BackBearing, Side.Back, block, rootsave);
            }
            if(block.ForwardBearing)
            {
                AddBearing(block.ForwardBearing, Side.Forward, block, rootsave);
            }
            if (block.LeftBearing)
            {
                AddBearing(block.LeftBearing, Side.Left, block, rootsave);
            }
            if (block.RightBearing)
            {
                AddBearing(block.RightBearing, Side.Right, block, rootsave);
            }
            if (block.UpBearing)
            {
                AddBearing(block.UpBearing, Side.Up, block, rootsave);
            }
            if (block.DownBearing)
            {
                // The down bearing is stored as Side.Bottom.
                AddBearing(block.DownBearing, Side.Bottom, block, rootsave);
            }
        }

        foreach (var multiblock in multiblocks)
        {
            // Item types not named in any case are not saved at all.
            switch (multiblock.ItemType)
            {
                case ToolType.WoodBlock:
                case ToolType.StoneBlock:
                case ToolType.Wheel:
                case ToolType.BigWheel:
                case ToolType.GlassBlock:
                case ToolType.WoodCornerBlock:
                case ToolType.GlassCornerBlock:
                case ToolType.StoneCornerBlock:
                case ToolType.SmallPipeShort:
                case ToolType.SmallPipeBend:
                case ToolType.SmallPipeCorner:
                case ToolType.SmallPipeTee:
                case ToolType.Duck:
                case ToolType.WoodRealCornerBlock:
                case ToolType.Flank:
                case ToolType.MetalBlock:
                case ToolType.MetalEdge:
                case ToolType.KhakiBlock:
                case ToolType.Wood2Block:
                case ToolType.CarbonBlock:
                case ToolType.RubberBlock:
                case ToolType.RedMetalBlock:
                case ToolType.Ladder:
                case ToolType.Cannon:
                case ToolType.WheelBTR:
                case ToolType.WheelThin:
                case ToolType.RailsLine:
                    // Plain parts keep only their type, transform, GUID and grounded flag.
                    AddMultiblock(multiblock, rootsave);
                    break;
                case ToolType.Button:
                    // Parts with state also get their state record and their wiring through
                    // AddConnection.
                    var ms = AddMultiblock(multiblock, rootsave);
                    var button = multiblock.GetComponent<PushButton>();
                    ms.PushButton = new PushButtonSave()
                    {
                        IsOn = button.IsOn,
                        Index = button.Index
                    };
                    AddConnection(multiblock, ms);
                    break;
                case ToolType.JetEngine:
                    ms = AddMultiblock(multiblock, rootsave);
                    var engine = multiblock.GetComponent<JetEngine>();
                    ms.Thruster = new ThrusterSave()
                    {
                        MaxForce = engine.MaxForce,
                        CurrentForce = engine.CurrentForce,
                        IsInputConnected = engine.IsInputConnected
                    };
                    AddConnection(multiblock, ms);
                    break;
                case ToolType.Switch:
                    ms = AddMultiblock(multiblock, rootsave);
                    var @switch = multiblock.GetComponent<Switcher>();
                    ms.Switch = new SwitchSave()
                    {
                        IsOn = @switch.IsOn,
                        Index = @switch.Index
                    };
                    AddConnection(multiblock, ms);
                    break;
                case ToolType.Sensor:
                    ms = AddMultiblock(multiblock, rootsave);
                    var sensor = multiblock.GetComponent<Sensor>();
                    ms.Sensor = new SensorSave()
                    {
                        SwitchMode = sensor.SwitchMode,
                        RayLength = sensor.RayLength,
                        IsOn = sensor.IsOn
                    };
                    AddConnection(multiblock, ms);
                    break;
                case ToolType.DriverSeat:
                    ms = AddMultiblock(multiblock, rootsave);
                    var seat = multiblock.GetComponent<DriverSeat>();
                    ms.DriverSeat = new DriverSeatSave()
                    {
                        WheelRotation = seat.WheelRotation
                    };
                    AddConnection(multiblock, ms);
                    break;
                case ToolType.Engine:
                    ms = AddMultiblock(multiblock, rootsave);
                    var enginecontroller = multiblock.GetComponent<Engine>();
                    ms.Engine = new EngineSave()
                    {
                        CurrentSpeed = enginecontroller.CurrentSpeed,
                        MaxSpeed = enginecontroller.MaxSpeed,
                        IsInputConnected = enginecontroller.IsInputConnected
                    };
                    AddConnection(multiblock, ms);
                    break;
            }
        }

        return rootsave;
    }

    /// <summary>
    /// Adds to SaveRoot what only dynamic roots have: local pose, Rigidbody mass and an optional
    /// ConfigurableJoint.
    /// </summary>
    private RootSave SaveDynamicRoot(Root root)
    {
        var rootsave = SaveRoot(root);
        rootsave.Position = root.transform.localPosition;
        rootsave.Rotation = root.transform.localRotation;

        var rb = root.GetComponent<Rigidbody>();

        rootsave.Mass = rb.mass;

        // Without a ConfigurableJoint, Joint and MultiblockAttachedToBearingGUID stay null and
        // BuildLevel adds no joint.
        var joint = root.GetComponent<ConfigurableJoint>();
        if (joint)
        {
            if (root.MultiblockAttachedToBearing)
                rootsave.MultiblockAttachedToBearingGUID = root.MultiblockAttachedToBearing.GUID.ToString();

            rootsave.Joint = new JointSave()
            {
                Anchor = joint.anchor,
                AngularXDrive = joint.angularXDrive,
                AngularYZDrive = joint.angularYZDrive,
                AngularXMotion = joint.angularXMotion,
                AngularYMotion = joint.angularYMotion,
                AngularZMotion = joint.angularZMotion,
                Axis = joint.axis,
                ConnectedAnchor = joint.connectedAnchor,
                SecondaryAxis = joint.secondaryAxis
            };
            // ConnectedBodyGUID is set only if the connected body carries a Root. Otherwise it
            // stays null and BuildJoint leaves connectedBody empty, which joins the root to the
            // world.
            if (joint.connectedBody)
            {
                var connectedRoot = joint.connectedBody.GetComponent<Root>();
                if (connectedRoot)
                {
                    rootsave.Joint.ConnectedBodyGUID = connectedRoot.GUID.ToString();
                }
            }
        }

        return rootsave;
    }

    /// <summary>
    /// Records one bearing of a block: its local pose, side, multiplier and control flags. It also
    /// records the wiring of the Connection found under the bearing's RootObject, and the GUID of
    /// the root that owns the joint on that side, if there is one.
    /// </summary>
    private void AddBearing(GameObject bearingGO, Side side, Block block, RootSave rootSave)
    {
        var bearing = bearingGO.GetComponentInChildren<Bearing>();
        var bearingSave = new BearingSave
        {
            BlockPoint = block.PointInRoot,
            Position = bearingGO.transform.localPosition,
            Rotation = bearingGO.transform.localRotation,
            Side = side,
            Multiplier = block.GetMultiplierBySide(side),
            IsNeutral = bearing.IsNeutral,
            IsControlledByEngine = bearing.IsControlledByEngine,
            IsControlledBySeat = bearing.IsControlledBySeat
        };
        bearingSave.Connection = new ConnectionSave();
        var connection = bearing.RootObject.GetComponentInChildren<Connection>();
        bearingSave.Connection.GUID = connection.GUID.ToString();
        bearingSave.Connection.ItemType = connection.Type;
        // Only outgoing links are listed, and BuildLevel recreates each link from its source.
        // ConnectionsCount is not read back.
        bearingSave.Connection.ConnectionsCount = connection.OtherConnections.Count;
        foreach (var conn in connection.OutgoingConnections)
        {
            bearingSave.Connection.OutgoingConnections.Add(conn.Connection.GUID.ToString());
        }

        // The joint's root GUID is stored in the one field matching side, which
        // GetBearingJointBySide reads back on load.
        var joint = block.GetJointBySide(side);
        if (joint)
        {
            SetBearingJointBySide(joint.gameObject.GetComponent<Root>().GUID.ToString(), side, bearingSave);
        }
        rootSave.Bearings.Add(bearingSave);
    }

    private void SetBearingJointBySide(string guid, Side side, BearingSave bearingSave)
    {
        switch (side)
        {
            case Side.Back:
                bearingSave.BackJointGUID = guid;
                break;
            case Side.Forward:
                bearingSave.ForwardJointGUID = guid;
                break;
            case Side.Left:
                bearingSave.LeftJointGUID = guid;
                break;
            case Side.Right:
                bearingSave.RightJointGUID = guid;
                break;
            case Side.Up:
                bearingSave.UpJointGUID = guid;
                break;
            case Side.Bottom:
                bearingSave.DownJointGUID = guid;
                break;
        }
    }

    /// <summary>
    /// Copies the multiblock's Connection GUID, type and outgoing link GUIDs. The GUID lets
    /// BuildLevel match links across all roots.
    /// </summary>
    private void AddConnection(MultiBlock multiblock, MultiblockSave ms)
    {
        ms.Connection = new ConnectionSave();
        var connection = multiblock.Connection;
        ms.Connection.GUID = connection.GUID.ToString();
        ms.Connection.ItemType = connection.Type;
        ms.Connection.ConnectionsCount = connection.OtherConnections.Count;
        foreach (var conn in connection.OutgoingConnections)
        {
            ms.Connection.OutgoingConnections.Add(conn.Connection.GUID.ToString());
        }
    }

    /// <summary>
    /// Adds the common record to rootSave.Multiblocks and returns it so the caller can attach
    /// state.
    /// </summary>
    private MultiblockSave AddMultiblock(MultiBlock multiblock, RootSave rootSave)
    {
        var ms = new MultiblockSave();
        ms.IsGrounded = multiblock.IsGrounded;
        ms.ItemType = multiblock.ItemType;
        ms.Position = multiblock.transform.localPosition;
        ms.Rotation = multiblock.transform.localRotation;
        ms.GUID = multiblock.GUID.ToString();
        rootSave.Multiblocks.Add(ms);
        return ms;
    }

    public void LoadGame(string path, MonoBehaviour mono)
    {
        string data = System.IO.File.ReadAllText(path);

        var level = JsonConvert.DeserializeObject<LevelSave>(data);
        // LevelSaveDeserialized is stored even when the version check then rejects the file. Load
        // and SaveName change only after the check passes.
        LevelSaveDeserialized = level;

        if(level.Version != SAVER_VERSION)
        {
            ShowError(string.Format("Mismatched Saver Version. Current Version is {0} but you're trying to open file which has version {1}", SAVER_VERSION, level.Version));
            return;
        }

        var mapname = level.MapName;

        // The map is picked by enum name; Enum.Parse throws if the saved name is not a
        // MapsManager.Maps member.
        var map = (MapsManager.Maps)System.Enum.Parse(typeof(MapsManager.Maps), mapname);

        Load = true;
        SaveName = SaveNameFromPath(path);

        MapsManager.LoadMap(map, mono);        
    }

    /// <summary>
    /// Rebuilds the world of LevelSaveDeserialized in the game scene, as SaveGame wrote it: the
    /// pieces and bearings of each root, then the joints between the roots, then the wiring.
    /// </summary>
    public void BuildLevel(System.Func<ToolType, GameObject> getPrefab, GameObject bearingPrefab, ItemsConnector itemsConnector)
    {
        var level = LevelSaveDeserialized;
        Player.position = level.PlayerPosition;
        Player.rotation = level.PlayerRotation;
        // List.CopyTo copies into the existing slot array and throws if the saved list has more
        // entries than the array.
        level.QuickAccess.CopyTo(QuickAccess.Items);

        // Lookups filled by BuildRoot. Roots and multiblocks are keyed by GUID string, and each
        // saved ConnectionSave object maps to its rebuilt Connection, keyed by reference.
        var roots = new Dictionary<string, Root>();
        var multiblocks = new Dictionary<string, MultiBlock>();
        var connections = new Dictionary<ConnectionSave, Connection>();
        // The ground root keeps its scene object but takes the saved GUID, so joints and bearing
        // links that name it resolve.
        GroundRoot.GUID = new System.Guid(level.GroundRoot.GUID);
        BuildRoot(GroundRoot, level.GroundRoot, getPrefab, bearingPrefab, roots, multiblocks, connections);
        foreach (var rootSave in level.DynamicRoots)
        {
            // Rigidbody, mass and pose are set before the contents are built into the new root.
            var root = new GameObject("object").AddComponent<Root>();
            root.GUID = new System.Guid(rootSave.GUID);
            root.gameObject.AddComponent<Rigidbody>().mass = rootSave.Mass;
            root.transform.localPosition = rootSave.Position;
            root.transform.localRotation = rootSave.Rotation;
            BuildRoot(root, rootSave, getPrefab, bearingPrefab, roots, multiblocks, connections);
        }

        // Joints are built only after every root exists, because a joint's connected body may be a
        // root that comes later in the list.
        foreach (var rootSave in level.DynamicRoots)
        {
            if (rootSave.Joint != null)
            {
                BuildJoint(roots[rootSave.GUID], rootSave, roots, multiblocks);
            }
        }
        var rootSaves = new[] { level.GroundRoot }.Concat(level.DynamicRoots).ToList();
        foreach (var rootSave in rootSaves)
        {
            foreach (var bearingSave in rootSave.Bearings)
            {
                var guid = GetBearingJointBySide(bearingSave);
                if (guid != null)
                {
                    // Example: a bearing saved with Side.Left and LeftJointGUID "g" makes the
                    // block at BlockPoint use the ConfigurableJoint of root "g". The joint pass
                    // has already added that joint if root "g" was saved with one.
                    roots[rootSave.GUID].GetMatrix()[bearingSave.BlockPoint].SetJointBySide(bearingSave.Side, roots[guid].GetComponent<ConfigurableJoint>());
                }
            }
        }

        // Links are resolved against the GUIDs restored in BuildRoot. ToDictionary throws if two
        // connections share a GUID, and the indexer throws if a linked GUID was not rebuilt.
        var connectionsByGuid = connections.Values.ToDictionary(c => c.GUID.ToString());
        foreach (var pair in connections)
        {
            foreach (var guid in pair.Key.OutgoingConnections)
            {
                itemsConnector.Connect(pair.Value, connectionsByGuid[guid]);
            }
        }
        foreach (var ms in rootSaves.SelectMany(r => r.Multiblocks))
        {
            LoadPartState(multiblocks[ms.GUID], ms);
        }
    }

    /// <summary>
    /// Instantiates every saved multiblock under root and restores its pose, GUID, root and
    /// grounded flag, then adds the saved bearings onto their blocks. Multiblocks come first
    /// because each bearing finds its block through root.GetMatrix() at BlockPoint.
    /// </summary>
    private void BuildRoot(Root root, RootSave rootSave, System.Func<ToolType, GameObject> getPrefab, GameObject bearingPrefab,
        Dictionary<string, Root> roots, Dictionary<string, MultiBlock> multiblocks, Dictionary<ConnectionSave, Connection> connections)
    {
        roots[rootSave.GUID] = root;
        foreach (var ms in rootSave.Multiblocks)
        {
            var multiblock = Object.Instantiate(getPrefab(ms.ItemType), root.transform).GetComponent<MultiBlock>();
            multiblock.transform.localPosition = ms.Position;
            multiblock.transform.localRotation = ms.Rotation;
            multiblock.GUID = new System.Guid(ms.GUID);
            multiblock.SetRoot(root);
            multiblock.SetGrounded(ms.IsGrounded);
            root.Put(multiblock);
            multiblocks[ms.GUID] = multiblock;
            if (ms.Connection != null)
            {
                // Only parts saved with a Connection take their GUID back and join the wiring
                // lookup.
                multiblock.Connection.GUID = new System.Guid(ms.Connection.GUID);
                connections[ms.Connection] = multiblock.Connection;
            }
        }
        foreach (var bearingSave in rootSave.Bearings)
        {
            var block = root.GetMatrix()[bearingSave.BlockPoint];
            var bearing = Object.Instantiate(bearingPrefab, block.transform);
            bearing.transform.localPosition = bearingSave.Position;
            bearing.transform.localRotation = bearingSave.Rotation;
            block.SetBearing(bearing);
            // Multipliers is indexed by the Side value, restoring what GetMultiplierBySide
            // returned at save time.
            block.Multipliers[(int)bearingSave.Side] = bearingSave.Multiplier;
            var connection = bearing.GetComponentInChildren<Connection>();
            connection.GUID = new System.Guid(bearingSave.Connection.GUID);
            connections[bearingSave.Connection] = connection;
        }
    }

    /// <summary>
    /// Adds a ConfigurableJoint to root with the saved anchors, axes, angular motions and drives.
    /// </summary>
    private void BuildJoint(Root root, RootSave rootSave, Dictionary<string, Root> roots, Dictionary<string, MultiBlock> multiblocks)
    {
        var joint = root.gameObject.AddComponent<ConfigurableJoint>();
        var save = rootSave.Joint;
        joint.anchor = save.Anchor;
        joint.axis = save.Axis;
        joint.connectedAnchor = save.ConnectedAnchor;
        joint.secondaryAxis = save.SecondaryAxis;
        joint.angularXMotion = save.AngularXMotion;
        joint.angularYMotion = save.AngularYMotion;
        joint.angularZMotion = save.AngularZMotion;
        // Linear motions are not saved, so every rebuilt joint is locked on all three axes.
        joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Locked;
        joint.angularXDrive = save.AngularXDrive;
        joint.angularYZDrive = save.AngularYZDrive;
        if (save.ConnectedBodyGUID != null)
        {
            joint.connectedBody = roots[save.ConnectedBodyGUID].GetComponent<Rigidbody>();
        }
        // Needs the attached multiblock to have been rebuilt already. This holds because all roots
        // are built before any joint.
        if (rootSave.MultiblockAttachedToBearingGUID != null)
        {
            root.MultiblockAttachedToBearing = multiblocks[rootSave.MultiblockAttachedToBearingGUID];
        }
    }

    private string GetBearingJointBySide(BearingSave bearingSave)
    {
        switch (bearingSave.Side)
        {
            case Side.Back:
                return bearingSave.BackJointGUID;
            case Side.Forward:
                return bearingSave.ForwardJointGUID;
            case Side.Left:
                return bearingSave.LeftJointGUID;
            case Side.Right:
                return bearingSave.RightJointGUID;
            case Side.Up:
                return bearingSave.UpJointGUID;
            // Side.Bottom, and any other value, reads DownJointGUID, matching what
            // SetBearingJointBySide writes.
            default:
                return bearingSave.DownJointGUID;
        }
    }

    /// <summary>
    /// Runs after the wiring, so the saved states win over the ones Connect set.
    /// </summary>
    private void LoadPartState(MultiBlock multiblock, MultiblockSave ms)
    {
        // Each section present in ms is applied to the matching component, which the rebuilt part
        // must carry.
        if (ms.Engine != null)
        {
            var engine = multiblock.GetComponent<Engine>();
            engine.MaxSpeed = ms.Engine.MaxSpeed;
            engine.CurrentSpeed = ms.Engine.CurrentSpeed;
            engine.IsInputConnected = ms.Engine.IsInputConnected;
        }
        if (ms.Thruster != null)
        {
            var jetEngine = multiblock.GetComponent<JetEngine>();
            jetEngine.MaxForce = ms.Thruster.MaxForce;
            jetEngine.CurrentForce = ms.Thruster.CurrentForce;
            jetEngine.IsInputConnected = ms.Thruster.IsInputConnected;
        }
        if (ms.Switch != null)
        {
            var switcher = multiblock.GetComponent<Switcher>();
            switcher.IsOn = ms.Switch.IsOn;
            switcher.Index = ms.Switch.Index;
        }
        if (ms.PushButton != null)
        {
            var button = multiblock.GetComponent<PushButton>();
            button.IsOn = ms.PushButton.IsOn;
            button.Index = ms.PushButton.Index;
        }
        if (ms.Sensor != null)
        {
            var sensor = multiblock.GetComponent<Sensor>();
            sensor.SwitchMode = ms.Sensor.SwitchMode;
            sensor.RayLength = ms.Sensor.RayLength;
            sensor.IsOn = ms.Sensor.IsOn;
        }
        if (ms.DriverSeat != null)
        {
            multiblock.GetComponent<DriverSeat>().WheelRotation = ms.DriverSeat.WheelRotation;
        }
    }

    private void ShowError(string message)
    {
        AndroidDialog.ShowOneButtonDialog(message, "OK", null);
    }

    /// <summary>
    /// Returns bare save names for the current version, in the order Directory.GetFiles gives them.
    /// </summary>
    public string[] FindSaves()
    {
        string[] files = System.IO.Directory.GetFiles(Application.persistentDataPath, "*_" + SAVER_VERSION + "_" + SAVE_EXTENSION + ".txt");
        var names = new List<string>();
        foreach(var file in files)
        {
            var filename = System.IO.Path.GetFileName(file);
            // Strips the version, "_sss.txt" and the underscore before the version. Example:
            // "car_3_sss.txt" (13 chars) minus "3_sss.txt" (9) minus 1 leaves 3 chars, "car".
            var saveName = filename.Substring(0, filename.Length - (SAVER_VERSION + "_" + SAVE_EXTENSION + ".txt").Length - 1);
            names.Add(saveName);
        }

        return names.ToArray();
    }

    public static List<string> FindOrderedSaves() // ordered by recently modified
    {
        return new System.IO.DirectoryInfo(Application.persistentDataPath)
            .GetFiles("*_" + SAVER_VERSION + "_" + SAVE_EXTENSION + ".txt")
            .OrderByDescending(f => f.LastWriteTime)
            .Select(f => f.FullName)
            .ToList();
    }

    /// <summary>
    /// Uses the length of the current version, so it gives the right name only for file names that
    /// carry the current version.
    /// </summary>
    public static string SaveNameFromPath(string path)
    {
        var filename = System.IO.Path.GetFileName(path);
        var saveName = filename.Substring(0, filename.Length - (SAVER_VERSION + "_" + SAVE_EXTENSION + ".txt").Length - 1);

        return saveName;
    }

    /// <summary>
    /// Inverse of SaveNameFromPath for a given version: ("car", 3) gives
    /// &lt;persistentDataPath&gt;/car_3_sss.txt.
    /// </summary>
    public static string PathFromSaveName(string saveName, int version)
    {
        return Application.persistentDataPath + "/" + saveName + "_" + version + "_" + SAVE_EXTENSION + ".txt";
    }
}
