/*
 * Links pairs of vehicle parts (engines, bearings, driver seats, jet engines, switches, buttons
 * and sensors) by looking up a handler for the pair of their tool types in one of two tables
 * filled in the constructor. A connect handler changes the state of both parts, such as control
 * flags, speed or force, joint drives and the lists a controlling part keeps of what it drives,
 * then calls MakeLine, which spawns a coloured line and records the link on both parts. Each
 * disconnect handler puts the parts back to their unlinked values and calls DestroyLine, which
 * removes those records and the line object. Handlers pick each part's role by its Type, so they
 * work with the arguments in either order. The line always starts at the part whose type is first
 * in the registered pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemsConnector
{
    /// <summary>
    /// Not set by this class and must be assigned before the first link is drawn. MakeLine
    /// instantiates it and reads a LineRenderer and a LineRendererInit from the root object, so the
    /// prefab needs both components.
    /// </summary>
    public GameObject LinePrefab;

    /// <summary>
    /// Keys are pairs of tool types with the source type in conAType. The constructor registers
    /// twelve pairs, and each one gets an entry here and a matching entry in DisconnectHandlers.
    /// Connect looks up only the order it is given, while Disconnect also tries the swapped order.
    /// </summary>
    public Dictionary<ConnectionTypeCombination, Action<Connection, Connection>> ConnectHandlers = new Dictionary<ConnectionTypeCombination, Action<Connection, Connection>>();
    public Dictionary<ConnectionTypeCombination, Action<Connection, Connection>> DisconnectHandlers = new Dictionary<ConnectionTypeCombination, Action<Connection, Connection>>();


    /// <summary>
    /// Each pair is registered in both tables with the same key, so every pair that Connect can
    /// dispatch also has a disconnect handler.
    /// </summary>
    public ItemsConnector()
    {
        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Engine, conBType = ToolType.Bearing }, ConnectEngineAndBearing);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Engine, conBType = ToolType.Bearing }, DisconnectEngineAndBearing);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.DriverSeat, conBType = ToolType.Engine }, ConnectDriverSeatAndEngine);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.DriverSeat, conBType = ToolType.Engine }, DisconnectDriverSeatAndEngine);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.DriverSeat, conBType = ToolType.Bearing }, ConnectDriverSeatAndBearing);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.DriverSeat, conBType = ToolType.Bearing }, DisconnectDriverSeatAndBearing);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.DriverSeat, conBType = ToolType.JetEngine }, ConnectDriverSeatAndJetEngine);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.DriverSeat, conBType = ToolType.JetEngine }, DisconnectDriverSeatAndJetEngine);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Switch, conBType = ToolType.Engine }, ConnectSwitcherAndEngine);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Switch, conBType = ToolType.Engine }, DisconnectSwitcherAndEngine);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Switch, conBType = ToolType.JetEngine }, ConnectSwitcherAndThruster);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Switch, conBType = ToolType.JetEngine }, DisconnectSwitcherAndThruster);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Switch, conBType = ToolType.DriverSeat }, ConnectSwitcherAndDriverSeat);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Switch, conBType = ToolType.DriverSeat }, DisconnectSwitcherAndDriverSeat);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Button, conBType = ToolType.Engine }, ConnectButtonAndEngine);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Button, conBType = ToolType.Engine }, DisconnectButtonAndEngine);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Button, conBType = ToolType.JetEngine }, ConnectButtonAndThruster);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Button, conBType = ToolType.JetEngine }, DisconnectButtonAndThruster);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Button, conBType = ToolType.DriverSeat }, ConnectButtonAndDriverSeat);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Button, conBType = ToolType.DriverSeat }, DisconnectButtonAndDriverSeat);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Sensor, conBType = ToolType.Engine }, ConnectSensorAndEngine);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Sensor, conBType = ToolType.Engine }, DisconnectSensorAndEngine);

        ConnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Sensor, conBType = ToolType.JetEngine }, ConnectSensorAndThruster);
        DisconnectHandlers.Add(new ConnectionTypeCombination() { conAType = ToolType.Sensor, conBType = ToolType.JetEngine }, DisconnectSensorAndThruster);
    }

    /// <summary>
    /// Callers should check this before Connect, because it indexes the table directly and throws
    /// KeyNotFoundException for a pair that is not registered.
    /// </summary>
    public bool CanConnect(Connection conA, Connection conB)
    {
        // The key is built from conA's type first, exactly as Connect builds it, so a true result
        // means Connect will find a handler.
        return ConnectHandlers.ContainsKey(new ConnectionTypeCombination() { conAType = conA.Type, conBType = conB.Type });
    }

    public void Connect(Connection conA, Connection conB)
    {
        // A handler can still refuse the link and return without drawing a line. It does this for
        // a bearing that is not neutral, an engine or jet engine whose input is already connected,
        // or a seat whose list is full. So a true CanConnect does not promise that a link exists
        // afterwards.
        ConnectHandlers[new ConnectionTypeCombination() { conAType = conA.Type, conBType = conB.Type }].Invoke(conA, conB);
    }

    /// <summary>
    /// Disconnect does not check whether a link exists; the handler resets the parts to their
    /// defaults anyway and then removes whatever line entry it finds. The parts may come in either
    /// order: the handler of the pair runs with them in the order it is registered.
    /// </summary>
    public void Disconnect(Connection conA, Connection conB)
    {
        var combination = new ConnectionTypeCombination() { conAType = conA.Type, conBType = conB.Type };
        if (DisconnectHandlers.ContainsKey(combination))
        {
            DisconnectHandlers[combination].Invoke(conA, conB);
        }
        else
        {
            // This branch runs when the given order is not registered. It swaps both the key and
            // the arguments. If neither order is registered, the indexer throws
            // KeyNotFoundException.
            DisconnectHandlers[new ConnectionTypeCombination() { conAType = conB.Type, conBType = conA.Type }].Invoke(conB, conA);
        }
    }

    /// <summary>
    /// Spawns one line object and puts the same LineRenderer into the outgoing record on conA and
    /// the incoming record on conB. DestroyLine depends on this, because it destroys the object
    /// through conB's record alone.
    /// </summary>
    void MakeLine(Connection conA, Connection conB, Color color)
    {
        GameObject lineObject = GameObject.Instantiate(LinePrefab);
        LineRenderer lineRenderer = lineObject.GetComponent<LineRenderer>();
        // Reading material, not sharedMaterial, gives this renderer its own material instance, so
        // colouring one line leaves the other lines unchanged.
        lineRenderer.material.color = color;

        LineRendererInit init = lineRenderer.gameObject.GetComponent<LineRendererInit>();
        // The colour is stored on LineRendererInit as well, before Inited is raised.
        init.Color = color;
        init.Inited = true;

        // Both end points come from the parts' positions at this moment. Nothing in this class
        // moves them afterwards.
        lineRenderer.SetPosition(0, conA.transform.position);
        lineRenderer.SetPosition(1, conB.transform.position);

        // The direction is kept: conA records conB as outgoing and conB records conA as incoming.
        // Every handler passes the source part first.
        conA.OutgoingConnections.Add(new ConnectionLinerendererCombination(conB, lineRenderer));
        conB.IncomingConnections.Add(new ConnectionLinerendererCombination(conA, lineRenderer));

        // OtherConnections is updated on both sides without regard to direction, and DestroyLine
        // removes both entries the same way.
        conA.OtherConnections.Add(conB);
        conB.OtherConnections.Add(conA);
              
    }

	/// <summary>
	/// The parts must arrive in the order MakeLine got them. With them swapped, neither lookup
	/// matches, no line is destroyed, and only the OtherConnections entries are removed. Every
	/// disconnect handler resolves roles by Type and passes them in the same order its connect
	/// handler used.
	/// </summary>
	private void DestroyLine(Connection conA, Connection conB)
	{
        // FirstOrDefault returns null when no line links these two parts; there is then no line to
        // destroy.
        var outgoingLine = conA.OutgoingConnections.FirstOrDefault(c => c.Connection == conB);
		Debug.Log("outgoing count: " + conA.OutgoingConnections.Count);
        conA.OutgoingConnections.Remove(outgoingLine);
		Debug.Log("outgoing count after remove: " + conA.OutgoingConnections.Count);

        var incomingLine = conB.IncomingConnections.FirstOrDefault(c => c.Connection == conA);
        conB.IncomingConnections.Remove(incomingLine);
       

		if (incomingLine != null)
		{
			// The incoming record holds the same renderer as the outgoing one, so this single
			// Destroy removes the line.
			GameObject.Destroy(incomingLine.LineRenderer.gameObject);
		}

        // These removals do not depend on the lookups above, so they run even when no line was
        // found.
        conA.OtherConnections.Remove(conB);
        conB.OtherConnections.Remove(conA);
	}


    /// <summary>
    /// Lines are drawn from the engine to the bearing.
    /// </summary>
    private void ConnectEngineAndBearing(Connection conA, Connection conB)
    {
        Debug.Log("connect engine and bearing");

        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;
        Connection bearingCon = conA.Type == ToolType.Bearing ? conA : conB;

        Bearing bearing = bearingCon.MainObject.GetComponent<Bearing>();

        // IsNeutral is cleared by both the engine and the seat bearing handlers. A bearing already
        // driven by either is refused here: the handler only logs and draws no line.
        if (!bearing.IsNeutral)
        {
            Debug.Log("not neutral");
            return;
        }

        Engine engine = engineCon.MainObject.GetComponent<Engine>();
        engine.Bearings.Add(bearing);

        bearingCon.IsBearingAndConnectedToEngine = true;

        bearing.RotationIcon.SetActive(true);

        bearing.IsNeutral = false;
        bearing.IsControlledByEngine = true;

        // The joint is found on the bearing's parent block by the bearing's side. When there is
        // none, only the drive change is skipped and the link is still made.
        ConfigurableJoint joint = bearing.ParentBlock.GetJointBySide(bearing.Side);
        if (joint != null)
        {
            // The X and YZ angular drives both get the same setting.
            joint.angularXDrive = Consts.EngineOnDrive;
            joint.angularYZDrive = Consts.EngineOnDrive;
        }

        MakeLine(engineCon, bearingCon, Consts.EngineLineColor);
        Analytics.LogEvent("engine and bearing connected");
    }

    private void DisconnectEngineAndBearing(Connection conA, Connection conB)
    {
        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;
        Connection bearingCon = conA.Type == ToolType.Bearing ? conA : conB;

        Bearing bearing = bearingCon.MainObject.GetComponent<Bearing>();

        Block parentBlock = bearing.ParentBlock;

        Engine engine = engineCon.MainObject.GetComponent<Engine>();
        // Removes the bearing from the engine's list, which the connect handler added it to.
        engine.Bearings.Remove(bearing);

        // Sets the parent block's speed for this side to 0. The seat-bearing disconnect has no
        // such step.
        parentBlock.SetSpeed(bearing.Side, 0);

        bearingCon.IsBearingAndConnectedToEngine = false;

        bearing.RotationIcon.SetActive(false);

        bearing.IsNeutral = true;
        bearing.IsControlledByEngine = false;

        ConfigurableJoint joint = bearing.ParentBlock.GetJointBySide(bearing.Side);
        if (joint != null)
        {
            // This is the same neutral drive that the seat-bearing disconnect restores, so a
            // bearing ends in one neutral state whichever part drove it.
            joint.angularXDrive = Consts.EngineNeutralDrive;
            joint.angularYZDrive = Consts.EngineNeutralDrive;
        }

        DestroyLine(engineCon, bearingCon);
        Analytics.LogEvent("engine and bearing disconnected");
    }


    /// <summary>
    /// Always draws a line, because there is no input check here. The engine's speed starts at 0
    /// and its input is marked connected, which the switch, button and sensor handlers then treat
    /// as taken.
    /// </summary>
    private void ConnectDriverSeatAndEngine(Connection conA, Connection conB)
    {
        Connection seatConnection = conA.Type == ToolType.DriverSeat ? conA : conB;
        Connection engineConnection = conA.Type == ToolType.Engine ? conA : conB;

        DriverSeat seat = seatConnection.MainObject.GetComponent<DriverSeat>();
        Engine engine = engineConnection.MainObject.GetComponent<Engine>();
        engine.IsInputConnected = true;

        engine.CurrentSpeed = 0;

        MakeLine(seatConnection, engineConnection, Consts.DriverSeatLineColor);
        Analytics.LogEvent("driver seat and engine connected");
    }

    private void DisconnectDriverSeatAndEngine(Connection conA, Connection conB)
    {
        Connection seatConnection = conA.Type == ToolType.DriverSeat ? conA : conB;
        Connection engineConnection = conA.Type == ToolType.Engine ? conA : conB;

        DriverSeat seat = seatConnection.MainObject.GetComponent<DriverSeat>();
        Engine engine = engineConnection.MainObject.GetComponent<Engine>();
        engine.IsInputConnected = false;

        // Every engine disconnect handler here sets the speed back to MaxSpeed, so an engine with
        // no input runs at full speed.
        engine.CurrentSpeed = engine.MaxSpeed;

        DestroyLine(seatConnection, engineConnection);
        Analytics.LogEvent("driver seat and engine disconnected");
    }

    /// <summary>
    /// Follows the seat-engine handler with force in place of speed: force is 0 on connect and
    /// MaxForce on disconnect.
    /// </summary>
    private void ConnectDriverSeatAndJetEngine(Connection conA, Connection conB)
    {
        Connection seatConnection = conA.Type == ToolType.DriverSeat ? conA : conB;
        Connection jetEngineConnection = conA.Type == ToolType.JetEngine ? conA : conB;

        DriverSeat seat = seatConnection.MainObject.GetComponent<DriverSeat>();
        JetEngine jetEngine = jetEngineConnection.MainObject.GetComponent<JetEngine>();
        jetEngine.IsInputConnected = true;

        jetEngine.CurrentForce = 0;

        MakeLine(seatConnection, jetEngineConnection, Consts.DriverSeatLineColor);
        Analytics.LogEvent("driver seat and jet engine connected");
    }

    private void DisconnectDriverSeatAndJetEngine(Connection conA, Connection conB)
    {
        Connection seatConnection = conA.Type == ToolType.DriverSeat ? conA : conB;
        Connection jetEngineConnection = conA.Type == ToolType.JetEngine ? conA : conB;

        DriverSeat seat = seatConnection.MainObject.GetComponent<DriverSeat>();
        JetEngine jetEngine = jetEngineConnection.MainObject.GetComponent<JetEngine>();
        jetEngine.IsInputConnected = false;

        // Every jet engine disconnect handler sets the force back to MaxForce.
        jetEngine.CurrentForce = jetEngine.MaxForce;

        DestroyLine(seatConnection, jetEngineConnection);
        Analytics.LogEvent("driver seat and jet engine disconnected");
    }

    private void ConnectDriverSeatAndBearing(Connection conA, Connection conB)
    {
        Connection seatConnection = conA.Type == ToolType.DriverSeat ? conA : conB;
        Connection bearingConnection = conA.Type == ToolType.Bearing ? conA : conB;

        DriverSeat seat = seatConnection.MainObject.GetComponent<DriverSeat>();
        Bearing bearing = bearingConnection.MainObject.GetComponent<Bearing>();

        // A bearing that is not neutral is refused silently, with no log and no line.
        if (!bearing.IsNeutral)
        {
            return;
        }

        bearingConnection.IsBearingAndConnectedToSeat = true;


        bearing.IsNeutral = false;
        bearing.IsControlledBySeat = true;

        bearing.RotationIcon.SetActive(true);

        // The seat keeps the bearing in its Bearings list, and the disconnect handler removes it
        // from there.
        seat.Bearings.Add(bearing);
        ConfigurableJoint joint = bearing.ParentBlock.GetJointBySide(bearing.Side);
        if (joint != null)
        {
            joint.angularXDrive = Consts.ControlledBySeatDrive;
            joint.angularYZDrive = Consts.ControlledBySeatDrive;

            // Resets the drive target to no rotation relative to the joint's starting orientation,
            // so a target left over from earlier control is dropped.
            joint.targetRotation = Quaternion.identity;

        }

        MakeLine(seatConnection, bearingConnection, Consts.DriverSeatLineColor);
        Analytics.LogEvent("driver seat and bearing connected");
    }

    private void DisconnectDriverSeatAndBearing(Connection conA, Connection conB)
    {
        Connection seatConnection = conA.Type == ToolType.DriverSeat ? conA : conB;
        Connection bearingConnection = conA.Type == ToolType.Bearing ? conA : conB;

        DriverSeat seat = seatConnection.MainObject.GetComponent<DriverSeat>();

        Bearing bearing = bearingConnection.MainObject.GetComponent<Bearing>();

        bearingConnection.IsBearingAndConnectedToSeat = false;

        bearing.IsNeutral = true;
        bearing.IsControlledBySeat = false;

        bearing.RotationIcon.SetActive(false);

        seat.Bearings.Remove(bearing);

        // The drives go back to neutral, but the block's side speed is left as it is.
        ConfigurableJoint joint = bearing.ParentBlock.GetJointBySide(bearing.Side);
        if (joint != null)
        {
            joint.angularXDrive = Consts.EngineNeutralDrive;
            joint.angularYZDrive = Consts.EngineNeutralDrive;
        }

        DestroyLine(seatConnection, bearingConnection);
        Analytics.LogEvent("driver seat and bearing disconnected");
    }

    private void ConnectSwitcherAndEngine(Connection conA, Connection conB)
    {
        Connection switcherCon = conA.Type == ToolType.Switch ? conA : conB;
        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;

        Switcher switcher = switcherCon.MainObject.GetComponent<Switcher>();
        Engine engine = engineCon.MainObject.GetComponent<Engine>();

        // Refuses an engine whose input is already connected. The seat, switch, button and sensor
        // connect handlers all set that flag.
        if (engine.IsInputConnected)
        {
            return;
        }

        engine.IsInputConnected = true;

        // The speed follows the switch's current state. A switch that is on starts the engine at
        // MaxSpeed, and one that is off starts it at 0.
        if (switcher.IsOn)
        {
            engine.CurrentSpeed = engine.MaxSpeed;
        }
        else
        {
            engine.CurrentSpeed = 0;
        }

        // The switcher's Engines list is where this engine is recorded, and the disconnect handler
        // removes it from there.
        switcher.Engines.Add(engine);

        MakeLine(switcherCon, engineCon, Consts.SwitcherLineColor);
        Analytics.LogEvent("switcher and engine connected");
    }

    private void DisconnectSwitcherAndEngine(Connection conA, Connection conB)
    {
        Connection switcherCon = conA.Type == ToolType.Switch ? conA : conB;
        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;

        Switcher switcher = switcherCon.MainObject.GetComponent<Switcher>();
        Engine engine = engineCon.MainObject.GetComponent<Engine>();

        engine.IsInputConnected = false;
        engine.CurrentSpeed = engine.MaxSpeed;
        switcher.Engines.Remove(engine);

        DestroyLine(switcherCon, engineCon);
        Analytics.LogEvent("switcher and engine disconnected");
    }

    private void ConnectSwitcherAndThruster(Connection conA, Connection conB)
    {
        Connection switcherCon = conA.Type == ToolType.Switch ? conA : conB;
        Connection thrusterCon = conA.Type == ToolType.JetEngine ? conA : conB;

        Switcher switcher = switcherCon.MainObject.GetComponent<Switcher>();
        JetEngine jetEngine = thrusterCon.MainObject.GetComponent<JetEngine>();

        // The same input check as for engines, using the jet engine's own flag.
        if (jetEngine.IsInputConnected)
        {
            return;
        }

        jetEngine.IsInputConnected = true;

        // A switch that is on starts the thrust at MaxForce, and one that is off starts it at 0.
        if (switcher.IsOn)
        {
            jetEngine.CurrentForce = jetEngine.MaxForce;
        }
        else
        {
            jetEngine.CurrentForce = 0;
        }

        switcher.JetEngines.Add(jetEngine);



        MakeLine(switcherCon, thrusterCon, Consts.SwitcherLineColor);
        Analytics.LogEvent("switcher and thruster connected");
    }

    private void DisconnectSwitcherAndThruster(Connection conA, Connection conB)
    {
        Connection switcherCon = conA.Type == ToolType.Switch ? conA : conB;
        Connection thrusterCon = conA.Type == ToolType.JetEngine ? conA : conB;

        Switcher switcher = switcherCon.MainObject.GetComponent<Switcher>();
        JetEngine jetEngine = thrusterCon.MainObject.GetComponent<JetEngine>();

        jetEngine.IsInputConnected = false;
        jetEngine.CurrentForce = jetEngine.MaxForce;

        switcher.JetEngines.Remove(jetEngine);


        DestroyLine(switcherCon, thrusterCon);
        Analytics.LogEvent("switcher and thruster disconnected");
    }

    private void ConnectSwitcherAndDriverSeat(Connection conA, Connection conB)
    {
        Connection switcherCon = conA.Type == ToolType.Switch ? conA : conB;
        Connection driveSeatCon = conA.Type == ToolType.DriverSeat ? conA : conB;

        Switcher switcher = switcherCon.MainObject.GetComponent<Switcher>();
        DriverSeat driveSeat = driveSeatCon.MainObject.GetComponent<DriverSeat>();

        // Buttons is shared by switches and push buttons, so both count against the same limit.
        if (driveSeat.Buttons.Count > 9)
        {
            return;
        }

        driveSeat.Buttons.Add(switcher.gameObject);

        // Index is 1-based and equals the count after the add. With three entries already in the
        // list, the new switch gets 4.
        switcher.Index = driveSeat.Buttons.Count;

        MakeLine(switcherCon, driveSeatCon, Consts.SwitcherLineColor);
        Analytics.LogEvent("switcher and driverseat connected");
    }

    private void DisconnectSwitcherAndDriverSeat(Connection conA, Connection conB)
    {
        Connection switcherCon = conA.Type == ToolType.Switch ? conA : conB;
        Connection driveSeatCon = conA.Type == ToolType.DriverSeat ? conA : conB;

        Switcher switcher = switcherCon.MainObject.GetComponent<Switcher>();
        DriverSeat driveSeat = driveSeatCon.MainObject.GetComponent<DriverSeat>();

        driveSeat.Buttons.Remove(switcher.gameObject);

        // The removed switch gets -1, which is outside the 1-based range the seat hands out.
        switcher.Index = -1;
        // Renumbers the remaining entries so they stay 1-based and without gaps. For example, with
        // [A, B, C] numbered 1, 2, 3, removing B leaves [A, C], and C becomes 2.
        for (int i = 0; i < driveSeat.Buttons.Count; i++)
        {
            var button = driveSeat.Buttons[i];

            // Each entry is tested for both components because the list holds both push buttons
            // and switches.
            PushButton pushButton = button.GetComponent<PushButton>();
            if (pushButton)
            {
                pushButton.Index = i + 1;
            }

            Switcher otherSwitcher = button.GetComponent<Switcher>();
            if (otherSwitcher)
            {
                otherSwitcher.Index = i + 1;
            }
        }

        DestroyLine(switcherCon, driveSeatCon);
        Analytics.LogEvent("switcher and driverseat disconnected");
    }

    private void ConnectButtonAndEngine(Connection conA, Connection conB)
    {
        Connection buttonCon = conA.Type == ToolType.Button ? conA : conB;
        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;

        PushButton button = buttonCon.MainObject.GetComponent<PushButton>();
        Engine engine = engineCon.MainObject.GetComponent<Engine>();

        // Refuses an engine whose input is already connected, as the switch and sensor handlers
        // do.
        if (engine.IsInputConnected)
        {
            return;
        }

        engine.IsInputConnected = true;

        // The speed follows the button's current state: MaxSpeed when it is on and 0 when it is
        // off.
        if (button.IsOn)
        {
            engine.CurrentSpeed = engine.MaxSpeed;
        }
        else
        {
            engine.CurrentSpeed = 0;
        }

        // The button's Engines list records this engine, and DisconnectButtonAndEngine removes it.
        button.Engines.Add(engine);

        MakeLine(buttonCon, engineCon, Consts.ButtonLineColor);
        Analytics.LogEvent("button and engine connected");
    }

    private void DisconnectButtonAndEngine(Connection conA, Connection conB)
    {
        Connection buttonCon = conA.Type == ToolType.Button ? conA : conB;
        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;

        PushButton button = buttonCon.MainObject.GetComponent<PushButton>();
        Engine engine = engineCon.MainObject.GetComponent<Engine>();

        engine.IsInputConnected = false;
        engine.CurrentSpeed = engine.MaxSpeed;
        button.Engines.Remove(engine);

        DestroyLine(buttonCon, engineCon);
        Analytics.LogEvent("button and engine disconnected");
    }

    private void ConnectButtonAndThruster(Connection conA, Connection conB)
    {
        Debug.Log("connect button and thruster");
        Connection buttonCon = conA.Type == ToolType.Button ? conA : conB;
        Connection thrusterCon = conA.Type == ToolType.JetEngine ? conA : conB;

        PushButton button = buttonCon.MainObject.GetComponent<PushButton>();
        JetEngine jetEngine = thrusterCon.MainObject.GetComponent<JetEngine>();

        // Refuses a jet engine whose input is already connected.
        if (jetEngine.IsInputConnected)
        {
            return;
        }

        jetEngine.IsInputConnected = true;

        // A button that is on starts the thrust at MaxForce, and one that is off starts it at 0.
        if (button.IsOn)
        {
            jetEngine.CurrentForce = jetEngine.MaxForce;
        }
        else
        {
            jetEngine.CurrentForce = 0;
        }

        button.JetEngines.Add(jetEngine);

        MakeLine(buttonCon, thrusterCon, Consts.ButtonLineColor);
        Analytics.LogEvent("button and thruster connected");
    }

    private void DisconnectButtonAndThruster(Connection conA, Connection conB)
    {
        Connection buttonCon = conA.Type == ToolType.Button ? conA : conB;
        Connection thrusterCon = conA.Type == ToolType.JetEngine ? conA : conB;

        PushButton button = buttonCon.MainObject.GetComponent<PushButton>();
        JetEngine jetEngine = thrusterCon.MainObject.GetComponent<JetEngine>();

        jetEngine.IsInputConnected = false;
        jetEngine.CurrentForce = jetEngine.MaxForce;

        button.JetEngines.Remove(jetEngine);

        DestroyLine(buttonCon, thrusterCon);
        Analytics.LogEvent("button and thruster disconnected");
    }

    private void ConnectButtonAndDriverSeat(Connection conA, Connection conB)
    {
        Connection buttonCon = conA.Type == ToolType.Button ? conA : conB;
        Connection driveSeatCon = conA.Type == ToolType.DriverSeat ? conA : conB;

        PushButton button = buttonCon.MainObject.GetComponent<PushButton>();
        DriverSeat driveSeat = driveSeatCon.MainObject.GetComponent<DriverSeat>();

        // A seat holds at most 10 buttons and switches together (Count 0..9 can still add).
        if (driveSeat.Buttons.Count > 9)
        {
            return;
        }


        driveSeat.Buttons.Add(button.gameObject);
        // The index is 1-based and shared with switches. If the seat holds one switch, this button
        // gets 2.
        button.Index = driveSeat.Buttons.Count;

        MakeLine(buttonCon, driveSeatCon, Consts.ButtonLineColor);
        Analytics.LogEvent("button and driverseat connected");
    }

    private void DisconnectButtonAndDriverSeat(Connection conA, Connection conB)
    {
        Connection buttonCon = conA.Type == ToolType.Button ? conA : conB;
        Connection driveSeatCon = conA.Type == ToolType.DriverSeat ? conA : conB;

        PushButton button = buttonCon.MainObject.GetComponent<PushButton>();
        DriverSeat driveSeat = driveSeatCon.MainObject.GetComponent<DriverSeat>();

        driveSeat.Buttons.Remove(button.gameObject);

        // The removed button gets -1, and the remaining push buttons and switches are renumbered
        // from 1 in list order.
        button.Index = -1;
        for (int i = 0; i < driveSeat.Buttons.Count; i++)
        {
            var otherButton = driveSeat.Buttons[i];

            // The list mixes both kinds, so each entry is checked for both components.
            PushButton otherPushButton = otherButton.GetComponent<PushButton>();
            if (otherPushButton)
            {
                otherPushButton.Index = i + 1;
            }


            Switcher otherSwitcher = otherButton.GetComponent<Switcher>();
            if (otherSwitcher)
            {
                otherSwitcher.Index = i + 1;
            }
        }

        DestroyLine(buttonCon, driveSeatCon);
        Analytics.LogEvent("button and driverseat disconnected");
    }

    private void ConnectSensorAndEngine(Connection conA, Connection conB)
    {
        Connection sensorCon = conA.Type == ToolType.Sensor ? conA : conB;
        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;

        Sensor sensor = sensorCon.MainObject.GetComponent<Sensor>();
        Engine engine = engineCon.MainObject.GetComponent<Engine>();

        // A sensor is refused for an engine that already has an input, in the same way as a switch
        // or button.
        if (engine.IsInputConnected)
        {
            return;
        }

        engine.IsInputConnected = true;

        // The speed follows the sensor's current IsOn state: MaxSpeed when it is on and 0 when it
        // is off.
        if (sensor.IsOn)
        {
            engine.CurrentSpeed = engine.MaxSpeed;
        }
        else
        {
            engine.CurrentSpeed = 0;
        }

        sensor.Engines.Add(engine);

        MakeLine(sensorCon, engineCon, Consts.SensorLineColor);
        Analytics.LogEvent("sensor and engine connected");
    }

    private void DisconnectSensorAndEngine(Connection conA, Connection conB)
    {
        Connection sensorCon = conA.Type == ToolType.Sensor ? conA : conB;
        Connection engineCon = conA.Type == ToolType.Engine ? conA : conB;

        Sensor sensor = sensorCon.MainObject.GetComponent<Sensor>();
        Engine engine = engineCon.MainObject.GetComponent<Engine>();

        // Resets the input flag and full speed whether or not the connect was accepted.
        engine.IsInputConnected = false;
        engine.CurrentSpeed = engine.MaxSpeed;
        sensor.Engines.Remove(engine);

        DestroyLine(sensorCon, engineCon);
        Analytics.LogEvent("sensor and engine disconnected");
    }

    private void ConnectSensorAndThruster(Connection conA, Connection conB)
    {
        Connection sensorCon = conA.Type == ToolType.Sensor ? conA : conB;
        Connection thrusterCon = conA.Type == ToolType.JetEngine ? conA : conB;

        Sensor sensor = sensorCon.MainObject.GetComponent<Sensor>();
        JetEngine jetEngine = thrusterCon.MainObject.GetComponent<JetEngine>();

        // Refuses a jet engine whose input is already connected.
        if (jetEngine.IsInputConnected)
        {
            return;
        }

        jetEngine.IsInputConnected = true;

        // The force follows the sensor's current state: MaxForce when it is on and 0 when it is
        // off.
        if (sensor.IsOn)
        {
            jetEngine.CurrentForce = jetEngine.MaxForce;
        }
        else
        {
            jetEngine.CurrentForce = 0;
        }

        sensor.JetEngines.Add(jetEngine);

        MakeLine(sensorCon, thrusterCon, Consts.SensorLineColor);
        Analytics.LogEvent("sensor and thruster connected");
    }

    private void DisconnectSensorAndThruster(Connection conA, Connection conB)
    {
        Connection sensorCon = conA.Type == ToolType.Sensor ? conA : conB;
        Connection thrusterCon = conA.Type == ToolType.JetEngine ? conA : conB;

        Sensor sensor = sensorCon.MainObject.GetComponent<Sensor>();
        JetEngine jetEngine = thrusterCon.MainObject.GetComponent<JetEngine>();

        // The flag goes back to unconnected and the force to MaxForce, so the jet engine can take
        // a new input.
        jetEngine.IsInputConnected = false;
        jetEngine.CurrentForce = jetEngine.MaxForce;

        sensor.JetEngines.Remove(jetEngine);

        DestroyLine(sensorCon, thrusterCon);
        Analytics.LogEvent("sensor and thruster disconnected");
    }
}
