using UnityEngine;

/// <summary>
/// The wiring tool: the first use picks the aimed part, the second links it with the next aimed
/// part in whichever order ItemsConnector accepts.
/// </summary>
public class ConnectorControl : IControl
{
    public ItemsConnector ItemsConnector;
    public Transform PointOfViewTransform;

    private Connection _first;

    public void OnEnter()
    {
        _first = null;
    }

    public void onExit()
    {
        _first = null;
    }

    public void OnFixedUpdate()
    {
    }

    public void OnUse()
    {
        var connection = GetAimedConnection();
        if (connection == null)
        {
            return;
        }
        if (_first == null)
        {
            _first = connection;
            Debug.Log("connect from " + connection.Type);
            return;
        }
        // A pair that is already linked, or that is accepted in neither order, links nothing.
        if (!_first.OtherConnections.Contains(connection))
        {
            if (ItemsConnector.CanConnect(_first, connection))
            {
                ItemsConnector.Connect(_first, connection);
            }
            else if (ItemsConnector.CanConnect(connection, _first))
            {
                ItemsConnector.Connect(connection, _first);
            }
        }
        _first = null;
    }

    /// <summary>
    /// Aims as BuildController's delete does, so bearings can be picked too.
    /// </summary>
    private Connection GetAimedConnection()
    {
        RaycastHit hit;
        if (!Physics.Raycast(PointOfViewTransform.position, PointOfViewTransform.forward, out hit, Consts.RayLength,
            LayerMask.GetMask("Default", "Bearing")))
        {
            return null;
        }
        var multiBlock = hit.collider.GetComponent<MultiBlock>();
        if (multiBlock == null && hit.collider.GetComponent<MultiBlockProxy>() != null)
        {
            multiBlock = hit.collider.GetComponent<MultiBlockProxy>().MultiBlock;
        }
        if (multiBlock != null)
        {
            return multiBlock.Connection;
        }
        var bearing = hit.collider.GetComponent<Bearing>();
        if (bearing != null)
        {
            return bearing.transform.parent.GetComponentInChildren<Connection>();
        }
        return null;
    }
}
