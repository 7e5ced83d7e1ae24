/*
 * Switches between on-foot and driving views by toggling two groups of objects and attaching the
 * car camera target to the seat. SwitchToCharacterMode reads the seat from the target's parent, so
 * it needs a prior SwitchToCarMode.
 */
using UnityEngine;

public class CamerasManager
{
    public GameObject CharacterController;
    public GameObject CharacterUI;
    
    public Transform CarCameraTarget;
    public GameObject CarCamera;
    public GameObject CarUI;
    public GameObject CarController;

    public void SwitchToCarMode(Transform driverSeat)
    {
        // Zeroing the local pose lines the target up exactly with the seat.
        CarCameraTarget.parent = driverSeat;
        CarCameraTarget.localPosition = Vector3.zero;
        CarCameraTarget.localRotation = Quaternion.identity;
        CarUI.SetActive(true);
        CarUI.GetComponent<CarUI>().Init(driverSeat.GetComponent<DriverSeat>());
        CarCamera.SetActive(true);
        CarController.SetActive(true);
        
        CharacterUI.SetActive(false);
        CharacterController.SetActive(false);
    }
    
    public void SwitchToCharacterMode()
    {
        var driverSeat = CarCameraTarget.parent;
        // The character reappears 2 units above the seat.
        CharacterController.transform.position = driverSeat.position + Vector3.up*2;
        
        CarCameraTarget.parent = null;
        CarUI.SetActive(false);
        CarCamera.SetActive(false);
        CarController.SetActive(false);
        
        CharacterUI.SetActive(true);
        CharacterController.SetActive(true);
    }
}
