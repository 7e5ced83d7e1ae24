// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the colour
// correction effect keeps only its enabled flag; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionLookup : MonoBehaviour
    {
    }
}
