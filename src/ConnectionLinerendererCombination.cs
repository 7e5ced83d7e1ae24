using UnityEngine;

/// <summary>
/// A linked part and the line drawn to it.
/// </summary>
public class ConnectionLinerendererCombination
{
    public Connection Connection;
    public LineRenderer LineRenderer;

    public ConnectionLinerendererCombination(Connection connection, LineRenderer lineRenderer)
    {
        Connection = connection;
        LineRenderer = lineRenderer;
    }
}
