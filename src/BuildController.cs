/*
 * Drives building mode from a ray cast along this object's forward axis. It keeps one active tool
 * chosen from a registry keyed by ToolType. Place and Delete only set flags. FixedUpdate runs the
 * selected tool's per-step hook, then uses the tool or deletes what the ray hits, then casts again
 * to decide which context buttons to show. The click handlers each cast the same ray and act on
 * the component they find. Every ToolType that can become selected must be registered through
 * SetupTool before FixedUpdate or any tool change runs.
 */
using System.Collections.Generic;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.UI;

public class BuildController : MonoBehaviour
{
    /// <summary>
    /// Used to break links between connections when a block, bearing or multi-block is deleted.
    /// </summary>
    public ItemsConnector ItemsConnector;

    /// <summary>
    /// Set by Place and cleared by PlaceFixed, so a press from the UI is handled on the next
    /// physics step.
    /// </summary>
    private bool _placeDown;
    
    /// <summary>
    /// Set by Delete and cleared at the start of DeleteFixed; while a place request is pending it
    /// waits, because FixedUpdate checks placing first.
    /// </summary>
    private bool _deleteDown;
    
    /// <summary>
    /// Cast to int when cycling, so the ToolType values are treated as a run from 0 to N-1.
    /// </summary>
    private ToolType _selectedTool;
    
    /// <summary>
    /// Holds one control per tool type; GetSelectedToolControl indexes it directly, so a selected
    /// type with no entry throws KeyNotFoundException.
    /// </summary>
    public Dictionary<ToolType, IControl> ToolsControls = new Dictionary<ToolType, IControl>();
    
    /// <summary>
    /// Limits the shared aiming ray used by FixedUpdate and the click handlers; DeleteFixed builds
    /// its own mask instead.
    /// </summary>
    public LayerMask PreviewLayerMask;
    
    public GameObject EngineSetupButton;
    
    public EngineSetupPopup EngineSetupPopup;

    public GameObject EnterVehicleButton;

    public CamerasManager CamerasManager;

    public CarController CarController;
    
    public GameObject ToggleSwitcherButton;
    
    public Text ToggleSwitcherButtonText;
    
    public GameObject PushButtonButton;
    
    public AudioSource AudioSource;
    
    public GameObject JetEngineSetupButton;
    
    public JetEngineSetupPopup JetEngineSetupPopup;
    
    public GameObject SensorSetupButton;

    public SensorSetupPopup SensorSetupPopup;

    public ToolType SelectedTool
    {
        get { return _selectedTool; }
        private set { _selectedTool = value; }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the same type is registered twice.
    /// </summary>
    public void SetupTool(ToolType type, IControl control)
    {
        ToolsControls.Add(type, control);
    }

    /// <summary>
    /// A positive scroll steps the tool forward and a negative one steps it back. Push-button Down
    /// and Up are read every frame; a frame with neither leaves the button's state as it is.
    /// </summary>
    private void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            Change();
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            ChangeReverse();
        }

        if (TCKInput.GetAction("PushButtonButton", EActionEvent.Down))
        {
            PushButtonButtonDown();
        }
        else if (TCKInput.GetAction("PushButtonButton", EActionEvent.Up))
        {
            PushButtonButtonUp();
        }
    }

    /// <summary>
    /// Order per physics step: the tool hook, then at most one of place or delete (place wins when
    /// both are pending), then the context-button refresh.
    /// </summary>
    private void FixedUpdate()
    {
        GetSelectedToolControl().OnFixedUpdate();

        if (_placeDown)
        {
            PlaceFixed();
        }
        else if (_deleteDown)
        {
            DeleteFixed();
        }
        
        // Each flag stays false unless the ray hits a matching component; only the first match in
        // the if-chain below is set.
        var isEngine = false;
        var isDriverSeat = false;
        var isJetEngine = false;
        var isSwitcher = false;
        var isPushButton = false;
        var isSensor = false;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, Consts.RayLength, PreviewLayerMask))
        {
            if (hit.collider.GetComponent<Engine>())
            {
                isEngine = true;
            }
            else if (hit.collider.GetComponent<DriverSeat>())
            {
                isDriverSeat = true;
            }
            else if (hit.collider.GetComponent<JetEngine>())
            {
                isJetEngine = true;
            }
            else if (hit.collider.GetComponent<Switcher>())
            {
                var switcher = hit.collider.GetComponent<Switcher>();
                isSwitcher = true;
                // The label mirrors the aimed switcher's current state each step, green for ON and
                // yellow for OFF.
                ToggleSwitcherButtonText.text = switcher.IsOn ? "ON" : "OFF";
                ToggleSwitcherButtonText.color = switcher.IsOn ? Color.green : Color.yellow;
            }
            else if (hit.collider.GetComponent<PushButton>())
            {
                isPushButton = true;
            }
            else if (hit.collider.GetComponent<Sensor>())
            {
                isSensor = true;
            }
        }
        
        // SetActive is called only when the visibility actually changes.
        if (EngineSetupButton.activeSelf != isEngine)
        {
            EngineSetupButton.SetActive(isEngine);
        }
        
        if (EnterVehicleButton.activeSelf != isDriverSeat)
        {
            EnterVehicleButton.SetActive(isDriverSeat);
        }
        
        if (JetEngineSetupButton.activeSelf != isJetEngine)
        {
            JetEngineSetupButton.SetActive(isJetEngine);
        }

        if (ToggleSwitcherButton.activeSelf != isSwitcher)
        {
            ToggleSwitcherButton.SetActive(isSwitcher);
        }
        
        if (PushButtonButton.activeSelf != isPushButton)
        {
            PushButtonButton.SetActive(isPushButton);
        }
        
        if (SensorSetupButton.activeSelf != isSensor)
        {
            SensorSetupButton.SetActive(isSensor);
        }
    }

    /// <summary>
    /// Casts again instead of reusing FixedUpdate's result, so it acts on whatever is aimed at when
    /// clicked. Nothing happens unless a DriverSeat is hit. CarController is initialised before the
    /// camera switch.
    /// </summary>
    public void EnterVehicleClicked()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, Consts.RayLength, PreviewLayerMask))
        {
            var driverSeat = hit.collider.GetComponent<DriverSeat>();
            if (driverSeat)
            {
                CarController.Init(driverSeat);
                CamerasManager.SwitchToCarMode(driverSeat.transform);
            }
        }
    }

    private IControl GetSelectedToolControl()
    {
        return ToolsControls[_selectedTool];
    }

    /// <summary>
    /// Only records the request; the tool's OnUse runs later in FixedUpdate through PlaceFixed.
    /// </summary>
    public void Place()
    {
        _placeDown = true;
    }
    
    /// <summary>
    /// OnUse runs before the flag is cleared, so if it throws, the flag stays set and the use runs
    /// again on the next step.
    /// </summary>
    public void PlaceFixed()
    {
        GetSelectedToolControl().OnUse();
        _placeDown = false;
    }

    /// <summary>
    /// The flag is cleared first, so a missed ray or an unknown target still consumes the request.
    /// </summary>
    private void DeleteFixed()
    {
        _deleteDown = false;
        var fwd = transform.TransformDirection(Vector3.forward);
        RaycastHit hit;
        // Uses the Default and Bearing layers rather than PreviewLayerMask, so colliders on the
        // Bearing layer can be hit and deleted.
        if (Physics.Raycast(transform.position, fwd, out hit, Consts.RayLength,
            LayerMask.GetMask("Default", "Bearing")))
        {
            // A hit on a proxy collider is resolved to the block it stands for.
            var block = hit.collider.GetComponent<Block>();
            if (block == null)
            {
                var blockProxy = hit.collider.GetComponent<BlockProxy>();
                if (blockProxy != null)
                {
                    block = blockProxy.Block;
                }
            }
            if (block != null)
            {
                // The block is removed from its root before its bearings are disconnected and the
                // object is destroyed.
                var currentRoot = block.Root;
                currentRoot.Delete(block);
                
                if (block.EffectPrefab != null)
                {
                    Instantiate(block.EffectPrefab, block.transform.position, block.transform.rotation);
                }
                if (block.DeleteSound != null)
                {
                    AudioSource.clip = block.DeleteSound;
                    AudioSource.Play();
                }
                
                // Each non-neutral bearing links through the Connection under its parent; only
                // that connection's first other connection is disconnected.
                var bearings = block.GetListOfBearings();
                for (var i = 0; i < bearings.Count; i++)
                {
                    var bearing = bearings[i];
                    if (!bearing.IsNeutral)
                    {
                        var myConnection = bearing.transform.parent.GetComponentInChildren<Connection>();
                        Connection otherConnection = myConnection.OtherConnections[0];
                        ItemsConnector.Disconnect(myConnection, otherConnection);
                    }
                }
                
                // Unity defers Destroy to the end of the frame, so the block stays reachable for
                // the rest of this call.
                Destroy(block.gameObject);
            }
            else if (hit.collider.GetComponent<Wheel>() != null)
            {
                Wheel wheel = hit.collider.GetComponent<Wheel>();
                // When the parent of the wheel root has a ConfigurableJoint, that parent is
                // destroyed along with the wheel; otherwise only the wheel root goes.
                if (wheel.RootObject.transform.parent.GetComponent<ConfigurableJoint>())
                {
                    Destroy(wheel.RootObject.transform.parent.gameObject);
                }
                else
                {
                    Destroy(wheel.RootObject);
                }
            }
            else if (hit.collider.GetComponent<Bearing>() != null)
            {
                Bearing bearing = hit.collider.GetComponent<Bearing>();
                
                if (!bearing.IsNeutral)
                {
                    var myConnection = bearing.transform.parent.GetComponentInChildren<Connection>();
                    Connection otherConnection = myConnection.OtherConnections[0];
                    ItemsConnector.Disconnect(myConnection, otherConnection);
                }
                
                // The joint stored for this side of the parent block is cleared on the block
                // before it is destroyed, so the block no longer holds it.
                var joint = bearing.ParentBlock.GetJointBySide(bearing.Side);
                if (joint)
                {
                    bearing.ParentBlock.SetJointBySide(bearing.Side, null);
                    Destroy(joint);
                }
                Destroy(bearing.RootObject);
            }
            else if (hit.collider.GetComponent<MultiBlock>() != null || hit.collider.GetComponent<MultiBlockProxy>() != null)
            {
                // A proxy hit is resolved to its MultiBlock.
                var multiBlock = hit.collider.GetComponent<MultiBlock>();
                if (multiBlock == null)
                {
                    multiBlock = hit.collider.GetComponent<MultiBlockProxy>().MultiBlock;
                }
                
                if (multiBlock.EffectPrefab != null)
                {
                    Instantiate(multiBlock.EffectPrefab, multiBlock.transform.position, multiBlock.transform.rotation);
                }
                if (multiBlock.DeleteSound != null)
                {
                    AudioSource.clip = multiBlock.DeleteSound;
                    AudioSource.Play();
                }
                
                // For each of these component types, every link of its child Connection is cut;
                // the chain stops at the first type found.
                if (multiBlock.GetComponent<Engine>())
                {
                    var connection = multiBlock.GetComponentInChildren<Connection>();
                    // Walking from the last index down keeps the loop correct if Disconnect
                    // removes entries from OtherConnections.
                    for (var j = connection.OtherConnections.Count - 1; j >= 0; j--)
                    {
                        Connection otherConnection = connection.OtherConnections[j];
                        ItemsConnector.Disconnect(connection, otherConnection);
                    }
                }
                else if (multiBlock.GetComponent<JetEngine>())
                {
                    var connection = multiBlock.GetComponentInChildren<Connection>();
                    for (var j = connection.OtherConnections.Count - 1; j >= 0; j--)
                    {
                        Connection otherConnection = connection.OtherConnections[j];
                        ItemsConnector.Disconnect(connection, otherConnection);
                    }
                }
                else if (multiBlock.GetComponent<DriverSeat>())
                {
                    var connection = multiBlock.GetComponentInChildren<Connection>();
                    for (var j = connection.OtherConnections.Count - 1; j >= 0; j--)
                    {
                        Connection otherConnection = connection.OtherConnections[j];
                        ItemsConnector.Disconnect(connection, otherConnection);
                    }
                }
                else if (multiBlock.GetComponent<Switcher>())
                {
                    var connection = multiBlock.GetComponentInChildren<Connection>();
                    for (var j = connection.OtherConnections.Count - 1; j >= 0; j--)
                    {
                        Connection otherConnection = connection.OtherConnections[j];
                        ItemsConnector.Disconnect(connection, otherConnection);
                    }
                }
                else if (multiBlock.GetComponent<PushButton>())
                {
                    var connection = multiBlock.GetComponentInChildren<Connection>();
                    for (var j = connection.OtherConnections.Count - 1; j >= 0; j--)
                    {
                        Connection otherConnection = connection.OtherConnections[j];
                        ItemsConnector.Disconnect(connection, otherConnection);
                    }
                }
                else if (multiBlock.GetComponent<Sensor>())
                {
                    var connection = multiBlock.GetComponentInChildren<Connection>();
                    for (var j = connection.OtherConnections.Count - 1; j >= 0; j--)
                    {
                        Connection otherConnection = connection.OtherConnections[j];
                        ItemsConnector.Disconnect(connection, otherConnection);
                    }
                }

                // Then the non-neutral bearings of every part are disconnected, as for a single
                // block.
                foreach (var part in multiBlock.Blocks)
                {
                    var bearings = part.GetListOfBearings();
                    for (var i = 0; i < bearings.Count; i++)
                    {
                        var bearing = bearings[i];
                        if (!bearing.IsNeutral)
                        {
                            var myConnection = bearing.transform.parent.GetComponentInChildren<Connection>();
                            Connection otherConnection = myConnection.OtherConnections[0];
                            ItemsConnector.Disconnect(myConnection, otherConnection);
                        }
                    }
                
                }
                
                // The root is updated after the connections are cut and before the object is
                // destroyed.
                var currentRoot = multiBlock.Root;
                currentRoot.DeleteMultiblock(multiBlock);

                Destroy(multiBlock.gameObject);
            }
            else
            {
                Debug.Log("what to delete? " + hit.collider.name);
            }
        }
        else
        {
            Debug.Log("cant delete air");
        }
    }


    public void Delete()
    {
        _deleteDown = true;
    }

    /// <summary>
    /// Steps forward with wrap-around: with 5 tool types, index 4 becomes (4+1)%5 = 0. onExit runs
    /// on the old tool before OnEnter runs on the new one.
    /// </summary>
    public void Change()
    {
        var currentIndex = (int)SelectedTool;
        var nextIndex = (currentIndex + 1) % System.Enum.GetNames(typeof (ToolType)).Length;
        
        GetSelectedToolControl().onExit();
        SelectedTool = (ToolType) nextIndex;
        GetSelectedToolControl().OnEnter();
    }
    
    public void ChangeReverse()
    {
        var currentIndex = (int)SelectedTool;
        // The count is added before subtracting because C# % keeps the sign of the dividend: index
        // 0 with 5 types gives (0+5-1)%5 = 4 instead of -1.
        var nextIndex = (currentIndex + System.Enum.GetNames(typeof (ToolType)).Length - 1) % System.Enum.GetNames(typeof (ToolType)).Length;
        
        GetSelectedToolControl().onExit();
        SelectedTool = (ToolType) nextIndex;
        GetSelectedToolControl().OnEnter();
    }

    /// <summary>
    /// Choosing the type that is already selected still calls onExit and then OnEnter on it.
    /// </summary>
    public void Change(ToolType newType)
    {
        GetSelectedToolControl().onExit();
        SelectedTool = newType;
        GetSelectedToolControl().OnEnter();
    }

    /// <summary>
    /// Opens the popup for the aimed Engine; nothing opens if the ray misses or hits anything else.
    /// </summary>
    public void SetupEngineClicked()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, Consts.RayLength, PreviewLayerMask))
        {
            var engine = hit.collider.GetComponent<Engine>();
            if (engine)
            {
                EngineSetupPopup.ShowPopup(engine);
            }
        }
    }

    public void SetupJetEngineClicked()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, Consts.RayLength, PreviewLayerMask))
        {
            var engine = hit.collider.GetComponent<JetEngine>();
            if (engine)
            {
                JetEngineSetupPopup.ShowPopup(engine);
            }
        }
    }

    /// <summary>
    /// Flips the aimed switcher; FixedUpdate refreshes the label on the next step.
    /// </summary>
    public void ToggleSwitcherButtonClicked()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, Consts.RayLength, PreviewLayerMask))
        {
            var switcher = hit.collider.GetComponent<Switcher>();
            if (switcher)
            {
                switcher.IsOn = !switcher.IsOn;
            }
        }
    }
    
    /// <summary>
    /// The button taken by the last press; the release turns this one off even if the aim has moved
    /// since.
    /// </summary>
    private PushButton _button;
    
    private void PushButtonButtonDown()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, Consts.RayLength, PreviewLayerMask))
        {
            // Overwritten on every press that hits something: a hit with no PushButton stores
            // null, and a miss keeps the previous value.
            _button = hit.collider.GetComponent<PushButton>();
            if (_button)
            {
                _button.IsOn = true;
            }
        }
    }
    
    /// <summary>
    /// _button is not reset here, so a later release with no new press sets the same button off
    /// again.
    /// </summary>
    private void PushButtonButtonUp()
    {
        if (_button != null)
        {
            _button.IsOn = false;
        }
    }
    
    /// <summary>
    /// Opens the popup for the aimed Sensor; nothing opens if the ray misses or hits anything else.
    /// </summary>
    public void SetupSensorClicked()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, Consts.RayLength, PreviewLayerMask))
        {
            var sensor = hit.collider.GetComponent<Sensor>();
            if (sensor)
            {
                SensorSetupPopup.ShowPopup(sensor);
            }
        }
    }
}
