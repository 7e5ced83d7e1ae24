/*
 * Builds small machines in a new world with the PartRig helpers, wires controllers to engines and
 * bearings through the scene's ItemsConnector, and advances the game with "wait". It then reads
 * joint targets and drives, forces and on states. Box supplies inactive half-unit collider boxes
 * that tests switch on and off to simulate something entering a sensor's range.
 */
using UnityEngine;
using Xunit;

public class PartsTests : NewWorldTest
{
    /// <summary>
    /// Left inactive so nothing collides until a test makes the box present.
    /// </summary>
    private static GameObject Box(Vector3 position)
    {
        var box = new GameObject("Box");
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        box.SetActive(false);
        return box;
    }

    [Fact]
    public void AnUnlinkedEngineTurnsItsJointsAtMaxTimesSideAxisAndMultiplier()
    {
        var block = _game.PutOnGround(ToolType.WoodBlock, 0, 0);
        var right = _game.PutBearing(block, Vector3.right);
        var forward = _game.PutBearing(block, Vector3.forward);
        _game.Put(ToolType.WoodBlock, block, Vector3.right);
        _game.Put(ToolType.WoodBlock, block, Vector3.forward);
        // The engine stands apart and nothing links to it, so its MaxSpeed of 5 reaches both wired
        // bearings. The right side's multiplier of -1 flips that bearing: 5 × -1 gives -5 on x,
        // while the forward bearing turns at +5 on z.
        var engine = _game.PutOnGround(ToolType.Engine, -2, 0);
        engine.GetComponent<Engine>().MaxSpeed = 5;
        block.Blocks[0].Multipliers[(int)Side.Right] = -1;
        PartRig.Connector.Connect(engine.Connection, PartRig.Wire(right));
        PartRig.Connector.Connect(engine.Connection, PartRig.Wire(forward));
        _game.Run("wait 1");
        var joint = block.Blocks[0].RightBearingJoint;
        Assert.Equal(new Vector3(-5, 0, 0), joint.targetAngularVelocity);
        Assert.Equal(new Vector3(0, 0, 5), block.Blocks[0].ForwardBearingJoint.targetAngularVelocity);
        Assert.Equal(Consts.EngineOnDrive, joint.angularXDrive);
    }

    [Fact]
    public void AnUnlinkedJetEnginePushesItsBodyAtMaxForce()
    {
        var block = _game.PutOnGround(ToolType.WoodBlock, 0, 0);
        _game.PutBearing(block, Vector3.right);
        var jet = _game.Put(ToolType.JetEngine, block, Vector3.right);
        jet.GetComponent<JetEngine>().MaxForce = 2;
        // Current force starts at 0. After one wait, the root's body must receive forward × 2 ×
        // JetThrustMultiplier, so the jet runs at its maximum and pushes the whole body.
        jet.GetComponent<JetEngine>().CurrentForce = 0;
        _game.Run("wait 1");
        Assert.Equal(jet.transform.forward * 2 * Consts.JetThrustMultiplier, jet.Root.GetComponent<Rigidbody>().AddedForce);
    }

    [Fact]
    public void SwitchesAndButtonsRunTheirEnginesOnlyWhileOn()
    {
        var wiring = PartRig.Connector;
        var switcher = _game.PutOnGround(ToolType.Switch, 0, 0);
        var button = _game.PutOnGround(ToolType.Button, 1, 0);
        var engine = _game.PutOnGround(ToolType.Engine, 2, 0).GetComponent<Engine>();
        var pushed = _game.PutOnGround(ToolType.Engine, 3, 0).GetComponent<Engine>();
        var jet = _game.PutOnGround(ToolType.JetEngine, 4, 0).GetComponent<JetEngine>();
        wiring.Connect(switcher.Connection, engine.GetComponent<Connection>());
        wiring.Connect(switcher.Connection, jet.GetComponent<Connection>());
        wiring.Connect(button.Connection, pushed.GetComponent<Connection>());
        // Stepping off, on, off checks both switching on and switching back off. When on, both
        // engines and the jet read 10; when off, they read 0.
        foreach (var on in new[] { false, true, false })
        {
            switcher.GetComponent<Switcher>().IsOn = on;
            button.GetComponent<PushButton>().IsOn = on;
            _game.Run("wait 1");
            Assert.All(new[] { engine.CurrentSpeed, jet.CurrentForce, pushed.CurrentSpeed }, value => Assert.Equal(on ? 10f : 0f, value));
        }
    }

    [Fact]
    public void ASensorRunsItsEngineWhileSensingOrTogglesOnARisingEdge()
    {
        var sensor = _game.PutOnGround(ToolType.Sensor, 0, 0).GetComponent<Sensor>();
        var engine = _game.PutOnGround(ToolType.Engine, 1, 0).GetComponent<Engine>();
        PartRig.Connector.Connect(sensor.GetComponent<Connection>(), engine.GetComponent<Connection>());
        // The box floats 0.7 above the sensor and is present only where the pattern digit is 1.
        var box = Box(sensor.transform.position + Vector3.up * 0.7f);
        var states = new bool[7];
        for (var i = 0; i < states.Length; i++)
        {
            // The first two steps follow the box. From step 2 on, switch mode toggles only on a
            // rising edge. The pattern 1011010 traces as: on, off, toggle on, stay on while held,
            // stay on when gone, toggle off, stay off.
            sensor.SwitchMode = i > 1;
            box.SetActive("1011010"[i] == '1');
            _game.Run("wait 2");
            states[i] = sensor.IsOn;
            Assert.Equal(sensor.IsOn ? 10f : 0f, engine.CurrentSpeed);
            Assert.True((sensor.IsOn ? Color.green : Color.black) == sensor.Lamp.material.color);
        }
        Assert.Equal(new[] { true, false, true, true, true, false, false }, states);
    }

    [Fact]
    public void TheSeatSteersItsBearingsJoints()
    {
        var block = _game.PutOnGround(ToolType.WoodBlock, 0, 0);
        var bearing = _game.PutBearing(block, Vector3.right);
        _game.Put(ToolType.WoodBlock, block, Vector3.right);
        var seat = _game.PutOnGround(ToolType.DriverSeat, -2, 0);
        PartRig.Connector.Connect(seat.Connection, PartRig.Wire(bearing));
        // A wheel rotation of 30 must become the bearing joint's target rotation. Unity's
        // Quaternion == allows tiny rounding, so the comparison with Euler(30, 0, 0) is
        // approximate.
        seat.GetComponent<DriverSeat>().WheelRotation = 30;
        _game.Run("wait 1");
        var joint = block.Blocks[0].RightBearingJoint;
        Assert.True(Quaternion.Euler(30, 0, 0) == joint.targetRotation);
        Assert.Equal(Consts.ControlledBySeatDrive, joint.angularYZDrive);
    }

    [Fact]
    public void ASensorRayKeepsItsSensorOnUntilTheLastColliderLeaves()
    {
        var sensor = _game.PutOnGround(ToolType.Sensor, 0, 0).GetComponent<Sensor>();
        // The sensor is disabled so only the SensorRay sets IsOn. The ray is a trigger with its
        // own Rigidbody, which Unity needs to report trigger contacts with the plain boxes, and it
        // sits far from the other parts.
        sensor.enabled = false;
        var ray = Box(new Vector3(10, 5, 10));
        ray.GetComponent<BoxCollider>().isTrigger = true;
        ray.AddComponent<Rigidbody>();
        ray.AddComponent<SensorRay>().Sensor = sensor;
        ray.SetActive(true);
        var first = Box(ray.transform.position);
        var second = Box(ray.transform.position + Vector3.up * 0.2f);
        var states = new bool[3];
        for (var i = 0; i < 3; i++)
        {
            // The steps have both boxes, then only the second, then none. The sensor stays on
            // while any collider is inside and goes off only when the last one leaves.
            first.SetActive(i == 0);
            second.SetActive(i == 0 || i == 1);
            _game.Run("wait 1");
            states[i] = sensor.IsOn;
        }
        Assert.Equal(new[] { true, true, false }, states);
    }
}
