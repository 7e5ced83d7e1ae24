/// <summary>
/// Nothing must stay first (0) and the values must run with no gaps: BuildController cycles them
/// by number.
/// </summary>
public enum ToolType
{
    Nothing,
    WoodBlock,
    StoneBlock,
    GlassBlock,
    WoodCornerBlock,
    GlassCornerBlock,
    StoneCornerBlock,
    WoodRealCornerBlock,
    MetalBlock,
    MetalEdge,
    KhakiBlock,
    Wood2Block,
    CarbonBlock,
    RubberBlock,
    RedMetalBlock,
    SmallPipeShort,
    SmallPipeBend,
    SmallPipeCorner,
    SmallPipeTee,
    Flank,
    Ladder,
    Duck,
    Cannon,
    RailsLine,
    Bearing,
    Wheel,
    BigWheel,
    WheelBTR,
    WheelThin,
    Engine,
    JetEngine,
    DriverSeat,
    Switch,
    Button,
    Sensor,
    Connector
}
