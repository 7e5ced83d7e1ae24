/*
 * Turns held drive inputs into engine speed, jet force and seat steering for the vehicle set by
 * Init. Init collects engines and jet engines from the seat's outgoing connections. Update then
 * ramps engine speed each frame and sets jet force to full or zero. The exit action returns to
 * character mode, stops every collected engine and shows an interstitial ad.
 */
using System.Collections.Generic;
using TouchControlsKit;
using UnityEngine;

public class CarController : MonoBehaviour
{
    /// <summary>
    /// These flags are recomputed every frame from either a touch action or the W, S, A and D keys.
    /// </summary>
    public bool _upDown;
    
    public bool _downDown;
    
    public bool _leftDown;
    
    public bool _rightDown;

    public DriverSeat DriverSeat;
    
    public CamerasManager CamerasManager;
    
    public List<Engine> Engines = new List<Engine>();
    
    public List<JetEngine> JetEngines = new List<JetEngine>();

    /// <summary>
    /// The lists are cleared first, so entering another vehicle drops the engines of the previous
    /// one; outgoing connections of other types are ignored.
    /// </summary>
    public void Init(DriverSeat driverSeat)
    {
        DriverSeat = driverSeat;
        Engines.Clear();
        JetEngines.Clear();
        foreach (var connection in DriverSeat.Connection.OutgoingConnections)
        {
            if (connection.Connection.Type == ToolType.Engine)
            {
                Engines.Add(connection.Connection.MainObject.GetComponent<Engine>());
            }
            else if (connection.Connection.Type == ToolType.JetEngine)
            {
                JetEngines.Add(connection.Connection.MainObject.GetComponent<JetEngine>());
            }
        }
    }

    private void Update()
    {
        _upDown = TCKInput.GetAction("CarUp", EActionEvent.Press) || Input.GetKey(KeyCode.W);
        _downDown = TCKInput.GetAction("CarDown", EActionEvent.Press) || Input.GetKey(KeyCode.S);
        _leftDown = TCKInput.GetAction("CarLeft", EActionEvent.Press) || Input.GetKey(KeyCode.A);
        _rightDown = TCKInput.GetAction("CarRight", EActionEvent.Press) || Input.GetKey(KeyCode.D);
        
        // Up wins over down. Example with EngineGasChangeSpeed 4 and deltaTime 0.02: speed rises
        // by 4*2*0.02 = 0.16 per frame, capped at MaxSpeed.
        if (_upDown)
        {
            for (int i = 0; i < Engines.Count; i++)
            {
                Engine engine = Engines[i];
                engine.CurrentSpeed = Mathf.Min(engine.CurrentSpeed + Time.deltaTime * Consts.EngineGasChangeSpeed*2, engine.MaxSpeed);
            }
            for (int i = 0; i < JetEngines.Count; i++)
            {
                JetEngine jetEngine = JetEngines[i];
                jetEngine.CurrentForce = jetEngine.MaxForce;
            }
        }
        else if (_downDown)
        {
            for (int i = 0; i < Engines.Count; i++)
            {
                Engine engine = Engines[i];
                // Reverse is capped at half of MaxSpeed; with MaxSpeed 10 it stops at -5.
                engine.CurrentSpeed = Mathf.Max(engine.CurrentSpeed - Time.deltaTime * Consts.EngineGasChangeSpeed*2, -engine.MaxSpeed/2);
            }
            for (int i = 0; i < JetEngines.Count; i++)
            {
                JetEngine jetEngine = JetEngines[i];
                jetEngine.CurrentForce = 0;
            }
        }
        else
        {
            // With no throttle, speed eases toward zero at half the throttle rate, and the clamp
            // keeps it from crossing zero.
            for (int i = 0; i < Engines.Count; i++)
            {
                Engine engine = Engines[i];
                if (engine.CurrentSpeed > 0)
                {
                    engine.CurrentSpeed = Mathf.Max(engine.CurrentSpeed - Time.deltaTime * Consts.EngineGasChangeSpeed, 0);
                }
                else if (engine.CurrentSpeed < 0)
                {
                    engine.CurrentSpeed = Mathf.Min(engine.CurrentSpeed + Time.deltaTime * Consts.EngineGasChangeSpeed, 0);
                }
            }
            for (int i = 0; i < JetEngines.Count; i++)
            {
                JetEngine jetEngine = JetEngines[i];
                jetEngine.CurrentForce = 0;
            }
        }

        // Left wins when both are held; the seat angle is +SeatRotateAngle, -SeatRotateAngle or 0.
        if (_leftDown)
        {
            DriverSeat.WheelRotation = Consts.SeatRotateAngle;
        }
        else if (_rightDown)
        {
            DriverSeat.WheelRotation = -Consts.SeatRotateAngle;
        }
        else
        {
            DriverSeat.WheelRotation = 0;
        }
        
        // Engine speeds and jet forces are zeroed after the mode switch, so the vehicle is left
        // with no drive.
        if (TCKInput.GetAction("CarExit", EActionEvent.Down) || Input.GetKeyDown(KeyCode.Q))
        {
            CamerasManager.SwitchToCharacterMode();
            for (int i = 0; i < Engines.Count; i++)
            {
                Engine engine = Engines[i];
                engine.CurrentSpeed = 0;
            }
            for (int i = 0; i < JetEngines.Count; i++)
            {
                JetEngine jetEngine = JetEngines[i];
                jetEngine.CurrentForce = 0;
            }
            
            Ads.ShowInterstitial();
        }
    }
}
