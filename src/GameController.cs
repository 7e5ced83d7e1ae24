/*
 * Start builds one ItemsConnector, one CamerasManager and one QuickAccess and hands each single
 * instance to every script that needs it, so all of them share the same wiring, camera and bar
 * state. SetupTools then registers a control for every ToolType on BuildController. The save
 * manager gets the ground Root, player, bar and map name before BuildLevel runs, because loading
 * places pieces through GetPrefab, BearingPrefab and the same ItemsConnector. The three panels are
 * initialised last, after any load. Saving runs as a coroutine so the status text can change
 * before and after the save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene's start: makes the tools, the wiring, the camera switch and the quick-access
/// bar, joins them to the scene's scripts and to the save manager, and saves on request.
/// </summary>
public class GameController : MonoBehaviour
{
    public BuildController BuildController;
    public CarController CarController;
    public Transform Player;
    public InventoryPopup InventoryPopup;
    public QuickAccessPanel QuickAccessPanel;
    public QuickAccessInventoryPanel QuickAccessInventoryPanel;
    public AudioSource AudioSource;
    public Text SaveStatusText;

    public GameObject CharacterController;
    public GameObject CharacterUI;
    public Transform CarCameraTarget;
    public GameObject CarCamera;
    public GameObject CarUI;

    public GameObject BlockPreview;
    public GameObject BearingPreview;
    public GameObject WheelPreview;

    public GameObject LinePrefab;
    public GameObject BearingPrefab;
    public GameObject WheelPrefab;
    public GameObject BigWheelPrefab;
    /// <summary>
    /// One multiblock prefab for each placeable type, found by its MultiBlock.ItemType.
    /// </summary>
    public List<GameObject> MultiblockPrefabs = new List<GameObject>();

    /// <summary>
    /// Whatever is assigned here in the inspector is replaced by a new instance at the start of
    /// Start.
    /// </summary>
    public ItemsConnector ItemsConnector;

    void Start()
    {
        // This must be created before SetupTools, whose ConnectorControl reads this field, and
        // before BuildLevel; otherwise both would get null.
        ItemsConnector = new ItemsConnector();
        ItemsConnector.LinePrefab = LinePrefab;
        BuildController.ItemsConnector = ItemsConnector;

        // BuildController and CarController get this same instance, so both switch between the
        // same character and car objects.
        var camerasManager = new CamerasManager();
        camerasManager.CharacterController = CharacterController;
        camerasManager.CharacterUI = CharacterUI;
        camerasManager.CarCameraTarget = CarCameraTarget;
        camerasManager.CarCamera = CarCamera;
        camerasManager.CarUI = CarUI;
        camerasManager.CarController = CarController.gameObject;
        BuildController.CamerasManager = camerasManager;
        CarController.CamerasManager = camerasManager;

        // This runs after ItemsConnector is set, and before the save manager's load, which needs
        // the tools' prefabs.
        SetupTools();

        var quickAccess = new QuickAccess();
        InventoryPopup.QuickAccess = quickAccess;
        QuickAccessPanel.QuickAccess = quickAccess;
        QuickAccessInventoryPanel.QuickAccess = quickAccess;
        // Each panel's handler is subscribed once to each event, so both panels see every add and
        // remove.
        quickAccess.OnItemAdded += QuickAccessPanel.OnItemAdded;
        quickAccess.OnItemAdded += QuickAccessInventoryPanel.OnItemAdded;
        quickAccess.OnItemRemoved += QuickAccessPanel.OnItemRemoved;
        quickAccess.OnItemRemoved += QuickAccessInventoryPanel.OnItemRemoved;

        var saveManager = SaveManager.Instance;
        // The scene must contain a TerrainRootProxy whose Root carries a Root component; otherwise
        // this line throws.
        saveManager.GroundRoot = FindObjectOfType<TerrainRootProxy>().Root.GetComponent<Root>();
        saveManager.Player = Player;
        saveManager.QuickAccess = quickAccess;
        saveManager.MapName = MapsManager.CurrentMap.ToString();
        if (saveManager.Load)
        {
            // GetPrefab is passed as a method, so the loader can turn each saved ToolType back
            // into its prefab.
            saveManager.BuildLevel(GetPrefab, BearingPrefab, ItemsConnector);
        }

        // These run after the load, so the panels start from whatever state the QuickAccess then
        // holds.
        InventoryPopup.Init();
        QuickAccessPanel.Init();
        QuickAccessInventoryPanel.Init();
    }

    /// <summary>
    /// One control for every ToolType; the previews aim from the player's camera.
    /// </summary>
    private void SetupTools()
    {
        var pointOfView = BuildController.transform;
        var mask = BuildController.PreviewLayerMask;
        // Five types get their own controls first; the loop below gives a block control to the
        // rest.
        BuildController.SetupTool(ToolType.Nothing, new NothingControl());
        BuildController.SetupTool(ToolType.Bearing, new BearingControl
        {
            Preview = BearingPreview,
            Prefab = BearingPrefab,
            PreviewUpdater = new BearingPreviewUpdater { PointOfViewTransform = pointOfView, Preview = BearingPreview, PreviewLayerMask = mask }
        });
        BuildController.SetupTool(ToolType.Wheel, NewWheelControl(WheelPrefab, Consts.WheelMass));
        BuildController.SetupTool(ToolType.BigWheel, NewWheelControl(BigWheelPrefab, Consts.BigWheelMass));
        BuildController.SetupTool(ToolType.Connector, new ConnectorControl { ItemsConnector = ItemsConnector, PointOfViewTransform = pointOfView });
        // Every ToolType value is visited. For example, Engine or Duck has no entry yet and gets a
        // MultiblockControl, while Wheel already has one and is skipped.
        foreach (ToolType type in Enum.GetValues(typeof(ToolType)))
        {
            // Only types that have no control yet are filled, so the controls set above are kept.
            if (!BuildController.ToolsControls.ContainsKey(type))
            {
                BuildController.SetupTool(type, new MultiblockControl
                {
                    Preview = BlockPreview,
                    Prefab = GetPrefab(type),
                    AudioSource = AudioSource,
                    PreviewUpdater = new MultiBlockPreviewUpdater { PointOfViewTransform = pointOfView, Preview = BlockPreview, PreviewLayerMask = mask }
                });
            }
        }
    }

    /// <summary>
    /// Both wheel tools share WheelPreview and its updater settings; they differ only in prefab and
    /// mass.
    /// </summary>
    private WheelControl NewWheelControl(GameObject prefab, float mass)
    {
        return new WheelControl
        {
            Preview = WheelPreview,
            Prefab = prefab,
            Mass = mass,
            PreviewUpdater = new WheelPreviewUpdater { PointOfViewTransform = BuildController.transform, Preview = WheelPreview, PreviewLayerMask = BuildController.PreviewLayerMask }
        };
    }

    /// <summary>
    /// This returns the first prefab whose MultiBlock.ItemType equals the type, or null if none
    /// matches. Every entry must carry a MultiBlock, because GetComponent gives null for a prefab
    /// without one and reading ItemType then throws.
    /// </summary>
    public GameObject GetPrefab(ToolType type)
    {
        return MultiblockPrefabs.Find(p => p.GetComponent<MultiBlock>().ItemType == type);
    }

    public void OnSaveClicked()
    {
        StartCoroutine(SaveCo());
    }

    /// <summary>
    /// Shows the saving text for a frame before the save, which can take a while.
    /// </summary>
    private IEnumerator SaveCo()
    {
        SaveStatusText.text = Consts.SavingText;
        // Waiting to the end of the frame lets the saving text be drawn before SaveGame holds up
        // the main thread.
        yield return new WaitForEndOfFrame();
        SaveManager.Instance.SaveGame();
        // This is set only after SaveGame returns; if SaveGame throws, the saving text stays.
        SaveStatusText.text = Consts.SavedSuccessfully;
    }
}
