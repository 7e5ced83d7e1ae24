/*
 * On Awake, writes the application's version string into the assigned Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
    public Text Text;

    private void Awake()
    {
        Text.text = Application.version;
    }
}
