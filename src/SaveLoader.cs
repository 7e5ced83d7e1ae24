/*
 * Declares a component class with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

public class SaveLoader : MonoBehaviour
{
}
