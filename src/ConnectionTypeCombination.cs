/// <summary>
/// An ordered pair of part types; two equal pairs are the same dictionary key.
/// </summary>
public struct ConnectionTypeCombination
{
    public ToolType conAType;
    public ToolType conBType;
}
