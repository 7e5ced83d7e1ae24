/*
 * Holds shared tuning values, scene names, UI strings, line colours and joint drives used across
 * the game.
 */
using UnityEngine;

public static class Consts
{
    public const float AdsMinDelay = 120;

    public const string FlurryApiKey = "YOUR_FLURRY_API_KEY";

    public const string UnityProjectId = "YOUR_UNITY_PROJECT_ID";

    public const float BlockSize = 0.5f;

    /// <summary>
    /// Length in world units of the aiming ray used for building, deleting and the context buttons.
    /// </summary>
    public const float RayLength = 8;

    public const float BlockMass = 1f;

    public const float WheelMass = 9f;

    public const float BigWheelMass = 10f;

    public const float JetThrustMultiplier = 70f;

    public const string GameLevelName = "Demo 1";

    public const string BigMapName = "Demo_11";

    public const string CreateMenuScene = "CreateMenu";

    public const string SelectWorldScene = "SelectWorld";

    public const string SlotsScene = "Slots";

    public const string LoadOrNewScene = "LoadOrNew";

    public const string MenuScene = "Menu";

    public const float JointMassScale = 1f;

    /// <summary>
    /// Rate per second at which CarController ramps engine speed; throttle and reverse use twice
    /// this rate.
    /// </summary>
    public const float EngineGasChangeSpeed = 4f;

    /// <summary>
    /// Steering angle set on the driver seat while left is held, negated for right.
    /// </summary>
    public const float SeatRotateAngle = 30f;

    public const float EnablePlaceAfter = 0.1f;

    /// <summary>
    /// Colours use Unity's 0 to 1 RGB range.
    /// </summary>
    public static readonly Color EngineLineColor = new Color(0.952f, 0.733f, 0.137f);

    public static readonly Color DriverSeatLineColor = new Color(0.137f, 0.952f, 0.462f);
    
    public static readonly Color SwitcherLineColor = new Color(0.957f, 0.251f, 1f);
    
    public static readonly Color ButtonLineColor = new Color(0.737f, 0f, 1f);
    
    public static readonly Color SensorLineColor = new Color(0.698f, 0.082f, 0.145f);

    /// <summary>
    /// With zero spring and a large damper, the drive follows a target velocity rather than a
    /// position.
    /// </summary>
    public static readonly JointDrive EngineOnDrive = new JointDrive
    {
        maximumForce = 50000,
        positionDamper = 50000,
        positionSpring = 0
    };
    
    /// <summary>
    /// Zero spring and zero damper leave the joint free to turn.
    /// </summary>
    public static readonly JointDrive EngineNeutralDrive = new JointDrive
    {
        maximumForce = 50000,
        positionDamper = 0,
        positionSpring = 0
    };
    
    /// <summary>
    /// The spring and damper together make the joint hold a target position.
    /// </summary>
    public static readonly JointDrive ControlledBySeatDrive = new JointDrive
    {
        maximumForce = 50000,
        positionDamper = 50000,
        positionSpring = 200000
    };

    public static readonly float HammerAcceleration = 1000;
    
    public static readonly float DoubleClickInterval = 0.5f;

    public const string YoutubeChannelUrl = "https://www.youtube.com/channel/example-studio";

    public const string VkGroupUrl = "https://vk.com/example-studio";
    
    public const string TwitterUrl = "https://twitter.com/ExampleStudio";
    
    public const string SensorButtonMode = "BUTTON";
    
    public const string SensorSwitchMode = "SWITCHER";

    public const int LevelSaverVersion = 2;

    public const string SavingText = "Saving...";

    public const string SavedSuccessfully = "Saved successfully";

    public const string GameSaveExtension = "_sss.txt";

    public const string DMCreditsText = "by Example Artist\n<color=#ff0>artstation.com/example-artist</color>";

    public const string DMCreditsUrl = "https://www.artstation.com/example-artist";

    public const string YoriCreditsText = "by Sample Painter\n<color=#ff0>vk.com/sample-painter</color>";

    public const string YoriCreditsUrl = "https://vk.com/sample-painter";

}
