/*
 * Tests the wiring between placed parts: which pairs link and with which line colour, that a
 * driven part accepts only one controller, and that a seat numbers its buttons. Each test first
 * places parts on ground cells through `_game`. It then links and unlinks them with
 * `PartRig.Connector` and checks both sides: the connection lists and line renderer on each
 * `Connection`, and the state of the driven part's own component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WiringTests : NewWorldTest
{
    /// <summary>
    /// Places six parts on cells x = 1 to 6 along z = 0, plus a bearing on a wood block at cell (0,
    /// 0). Each part sits on its own cell, so `PutOnGround`'s `Single()` finds exactly one block.
    /// </summary>
    private Dictionary<ToolType, Connection> PlaceParts()
    {
        var parts = new Dictionary<ToolType, Connection>();
        var x = 0;
        foreach (var type in new[] { ToolType.Engine, ToolType.JetEngine, ToolType.DriverSeat, ToolType.Switch, ToolType.Button, ToolType.Sensor })
        {
            parts[type] = _game.PutOnGround(type, ++x, 0).Connection;
        }
        parts[ToolType.Bearing] = PartRig.Wire(_game.PutBearing(_game.PutOnGround(ToolType.WoodBlock, 0, 0), Vector3.left));
        return parts;
    }

    /// <summary>
    /// Reads whether `part` is being driven, judged on its own component. Any type other than
    /// bearing, engine or jet engine is read as a seat, so a target of another type would fail on
    /// the missing `DriverSeat`.
    /// </summary>
    private static bool Driven(Connection part, GameObject by)
    {
        var go = part.MainObject;
        switch (part.Type)
        {
            case ToolType.Bearing:
                return !go.GetComponent<Bearing>().IsNeutral;
            case ToolType.Engine:
                return go.GetComponent<Engine>().IsInputConnected;
            case ToolType.JetEngine:
                return go.GetComponent<JetEngine>().IsInputConnected;
            default:
                return go.GetComponent<DriverSeat>().Buttons.Contains(by);
        }
    }

    [Fact]
    public void EachPairLinksWithALineInItsColourAndUnlinksInEitherOrder()
    {
        var parts = PlaceParts();
        var pairs = new[]
        {
            (ToolType.Engine, ToolType.Bearing, Consts.EngineLineColor),
            (ToolType.DriverSeat, ToolType.Engine, Consts.DriverSeatLineColor),
            (ToolType.DriverSeat, ToolType.Bearing, Consts.DriverSeatLineColor),
            (ToolType.DriverSeat, ToolType.JetEngine, Consts.DriverSeatLineColor),
            (ToolType.Switch, ToolType.Engine, Consts.SwitcherLineColor),
            (ToolType.Switch, ToolType.JetEngine, Consts.SwitcherLineColor),
            (ToolType.Switch, ToolType.DriverSeat, Consts.SwitcherLineColor),
            (ToolType.Button, ToolType.Engine, Consts.ButtonLineColor),
            (ToolType.Button, ToolType.JetEngine, Consts.ButtonLineColor),
            (ToolType.Button, ToolType.DriverSeat, Consts.ButtonLineColor),
            (ToolType.Sensor, ToolType.Engine, Consts.SensorLineColor),
            (ToolType.Sensor, ToolType.JetEngine, Consts.SensorLineColor)
        };
        // Every pair is unlinked before the next one is linked, so each part holds at most one
        // link and `Single()` holds.
        foreach (var (a, b, colour) in pairs)
        {
            var from = parts[a];
            var to = parts[b];
            PartRig.Connector.Connect(from, to);
            _game.Run("wait 1");
            var line = from.OutgoingConnections.Single().LineRenderer;
            Assert.Same(line, to.IncomingConnections.Single().LineRenderer);
            Assert.True(colour == line.material.color && Driven(to, from.MainObject), a + "-" + b);
            Assert.Same(from, to.OtherConnections.Single());
            // The arguments are reversed from `Connect`, which checks that unlinking works from
            // either end.
            PartRig.Connector.Disconnect(to, from);
            _game.Run("wait 1");
            // Unity's `==` reports a destroyed object as null, so this passes once the shared line
            // has been destroyed.
            Assert.True(line == null && !Driven(to, from.MainObject), a + "-" + b);
            Assert.Empty(from.OutgoingConnections.Concat(to.IncomingConnections));
            Assert.Empty(from.OtherConnections.Concat(to.OtherConnections));
        }
    }

    [Fact]
    public void PartsTakeOneController()
    {
        var wiring = PartRig.Connector;
        var parts = PlaceParts();
        var engine = parts[ToolType.Engine];
        var bearing = parts[ToolType.Bearing];
        var seat = parts[ToolType.DriverSeat];
        var second = _game.PutOnGround(ToolType.Switch, 0, 2).Connection;
        wiring.Connect(parts[ToolType.Switch], engine);
        // The engine already has a switch as its controller, so this second link is refused and
        // leaves no trace on either part.
        wiring.Connect(second, engine);
        Assert.Empty(second.OutgoingConnections);
        Assert.Empty(second.GetComponent<Switcher>().Engines);
        wiring.Connect(engine, bearing);
        wiring.Connect(seat, bearing);
        Assert.Empty(seat.OutgoingConnections);
        Assert.Empty(seat.GetComponent<DriverSeat>().Bearings);
        Assert.True(bearing.MainObject.GetComponent<Bearing>().IsControlledByEngine);
    }

    [Fact]
    public void ASeatTakesTenButtonsAndRenumbersOnUnlink()
    {
        var wiring = PartRig.Connector;
        var seat = _game.PutOnGround(ToolType.DriverSeat, 0, 0).Connection;
        // Puts the seat at cell 0 and eleven parts at cells 1 to 11; list position 1 (cell 2) is a
        // switch and the rest are push buttons.
        var parts = Enumerable.Range(1, 11).Select(i => _game.PutOnGround(i == 2 ? ToolType.Switch : ToolType.Button, i, 0).Connection).ToList();
        foreach (var part in parts)
        {
            wiring.Connect(part, seat);
        }
        // `Select` is deferred, so each assertion below reads the current indexes again.
        var indexes = parts.Select(p => p.GetComponent<PushButton>() ? p.GetComponent<PushButton>().Index : p.GetComponent<Switcher>().Index);
        // Positions 0, 1, 2, 9 and 10 give 1, 2, 3, 10 and -1. The tenth link takes index 10 and
        // the eleventh is refused, keeping -1.
        Assert.Equal(new[] { 1, 2, 3, 10, -1 }, indexes.Where((index, i) => i < 3 || i > 8));
        Assert.Empty(parts[10].OutgoingConnections);
        wiring.Disconnect(parts[0], seat);
        // Unlinking index 1 sets it to -1 and moves every later index down by one, so 10 becomes
        // 9.
        Assert.Equal(new[] { -1, 1, 2, 9 }, indexes.Where((index, i) => i < 3 || i == 9));
        wiring.Disconnect(parts[1], seat);
        Assert.Equal(new[] { -1, -1, 1, 8 }, indexes.Where((index, i) => i < 3 || i == 9));
    }
}
