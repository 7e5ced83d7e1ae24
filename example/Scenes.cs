/*
 * Builds the game's scenes entirely in code. Register ties each scene name to a builder method.
 * Each builder creates named GameObjects, adds the game's components and assigns their fields
 * directly, and hooks every button's onClick to the handler it should call. The object names given
 * here are the names that Commands.Find matches, so renaming an object changes what command lines
 * must refer to. Make, MakeText, MakeButton, MakeSlider and MakeBox are shared helpers. BuildGame
 * passes the GameController to MakePrefabs, which decides for each ToolType whether it becomes a
 * plain block, a working part, or no entry.
 */
using System;
using System.Collections.Generic;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds the scenes "Menu", "Demo 1" and "Demo_11" from the game's components, with the fields
/// and button wiring a scene would give them, blank placeholder art, and one prefab a part type.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The Commands constructor copies this value into EngineHost.Version.
    /// </summary>
    public const string Version = "1.0.0";

    public static void Register()
    {
        // The Commands constructor calls Register before it loads the menu by name.
        EngineHost.RegisterScene(Consts.MenuScene, BuildMenu);
        EngineHost.RegisterScene(Consts.GameLevelName, BuildGame);
        EngineHost.RegisterScene(Consts.BigMapName, BuildMap);
    }

    private static GameObject Make(string name, GameObject parent, bool active = true)
    {
        // A null parent leaves the object at the scene root.
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        // An object made inactive here stays hidden, and out of reach of click and type, until
        // some handler activates it.
        go.SetActive(active);
        return go;
    }

    private static Text MakeText(string name, GameObject parent, string text = "")
    {
        var component = Make(name, parent).AddComponent<Text>();
        component.text = text;
        return component;
    }

    private static Button MakeButton(string name, GameObject parent, UnityAction onClick, bool active = true)
    {
        // Every button also gets an Image. A null onClick leaves the button with no listener; the
        // scene uses this for buttons driven through a TCKButton identifier instead.
        var button = Make(name, parent, active).AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    private static Slider MakeSlider(string name, GameObject parent, float min, float max, UnityAction changed)
    {
        var slider = Make(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        // The slider's new value is discarded, because the handler takes no argument.
        slider.onValueChanged.AddListener(value => changed());
        return slider;
    }

    private static BoxCollider MakeBox(GameObject go, Vector3 center, Vector3 size, bool isTrigger = false)
    {
        // isTrigger defaults to false, so boxes are solid unless the caller asks otherwise, as
        // MakePreview does.
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
        return box;
    }

    private static void BuildMenu()
    {
        // The light gets soft shadows. It is created, along with the camera's
        // ColorCorrectionLookup, so both can be assigned to MainMenu's Light and CCL fields below.
        var light = Make("Light", null).AddComponent<Light>();
        light.shadows = LightShadows.Soft;
        var ccl = Make("Camera", null).AddComponent<ColorCorrectionLookup>();

        // Only MenuCanvas starts active. The loading panel and the four other canvases start
        // hidden and are handed to the menus that switch between them.
        var menuObject = Make("MenuCanvas", null);
        var loading = Make("LoadingPanel", null, false);
        var loadOrNew = Make("LoadOrNewCanvas", null, false);
        var selectWorld = Make("SelectWorldCanvas", null, false);
        var create = Make("CreateCanvas", null, false);
        var slots = Make("SlotsCanvas", null, false);

        var menu = menuObject.AddComponent<MainMenu>();
        menu.CCL = ccl;
        menu.Light = light;
        menu.LoadingPanel = loading;
        menu.LoadOrNewCanvas = loadOrNew;
        MakeButton("PlayButton", menuObject, menu.OnPlayClicked);
        MakeButton("ShareButton", menuObject, menu.OnShareClicked);
        MakeButton("RateButton", menuObject, menu.OnRateClicked);
        MakeButton("VkButton", menuObject, menu.OnVkClicked);
        MakeButton("YoutubeButton", menuObject, menu.OnYoutubeClicked);
        MakeButton("TwitterButton", menuObject, menu.OnTwitterClicked);
        // The ColorCorrection and Shadows buttons each carry a child Text that starts as "ON".
        // MainMenu receives these Texts as CCLButtonText and ShadowButtonText.
        menu.CCLButtonText = MakeText("ColorCorrectionText", MakeButton("ColorCorrectionButton", menuObject, menu.OnTestButtonClicked).gameObject, "ON");
        menu.ShadowButtonText = MakeText("ShadowsText", MakeButton("ShadowsButton", menuObject, menu.OnShadowButtonClicked).gameObject, "ON");
        var versionText = MakeText("VersionText", menuObject);
        // The VersionText component is given the Text on its own object.
        versionText.gameObject.AddComponent<VersionText>().Text = versionText;

        var loadOrNewMenu = loadOrNew.AddComponent<LoadOrNewMenu>();
        loadOrNewMenu.SelectWorldCanvas = selectWorld;
        loadOrNewMenu.SlotsCanvas = slots;
        MakeButton("NewButton", loadOrNew, loadOrNewMenu.NewGame);
        MakeButton("LoadButton", loadOrNew, loadOrNewMenu.LoadGame);

        var selectWorldMenu = selectWorld.AddComponent<SelectWorldMenu>();
        selectWorldMenu.LoadOrNew = loadOrNew;
        selectWorldMenu.CreateCanvas = create;
        // The lambda always passes the fixed world name "BigWorld", which is the only world button
        // this canvas gets.
        MakeButton("BigWorldButton", selectWorld, () => selectWorldMenu.OnSelectWorldClicked("BigWorld"));

        var createMenu = create.AddComponent<CreateMenu>();
        var input = Make("GameNameInput", create).AddComponent<InputField>();
        // The field's text component is also handed to CreateMenu as GameName, so both fields
        // point at the same Text.
        input.textComponent = MakeText("GameName", input.gameObject);
        createMenu.GameNameInput = input;
        createMenu.GameName = input.textComponent;
        // CreateCanvas and SlotsCanvas each have a child named DarkPanel, so a command line needs
        // the NAME#N form to tell them apart.
        createMenu.DarkPanel = Make("DarkPanel", create, false);
        createMenu.ErrorPopup = Make("ErrorPopup", create, false);
        createMenu.ErrorMessage = MakeText("ErrorMessage", createMenu.ErrorPopup);
        // CreateMenu, SlotsMenu and MainMenu all hold the same loading panel.
        createMenu.LoadingScreen = loading;
        createMenu.SelectWorldCanvas = selectWorld;
        MakeButton("CreateButton", create, createMenu.OnCreateClicked);
        MakeButton("CloseErrorButton", createMenu.ErrorPopup, createMenu.CloseError);

        var slotsMenu = slots.AddComponent<SlotsMenu>();
        slotsMenu.LoadingPanel = loading;
        slotsMenu.LoadOrNewCanvas = loadOrNew;
        slotsMenu.ScrollRect = Make("Scroll", slots).AddComponent<ScrollRect>();
        // The nesting is Scroll, then Content inside it, then the Empty row inside Content.
        slotsMenu.Content = Make("Content", slotsMenu.ScrollRect.gameObject).transform;
        slotsMenu.EmptyRow = Make("Empty", slotsMenu.Content.gameObject);
        slotsMenu.DarkPanel = Make("DarkPanel", slots, false);
        slotsMenu.ConfirmDeletePopup = Make("ConfirmDeletePopup", slots, false);
        MakeButton("ConfirmDeleteButton", slotsMenu.ConfirmDeletePopup, slotsMenu.OnConfirmDeleteClicked);
        // Cancel only hides the popup and its dark panel; it calls nothing on SlotsMenu.
        MakeButton("CancelDeleteButton", slotsMenu.ConfirmDeletePopup, () =>
        {
            slotsMenu.ConfirmDeletePopup.SetActive(false);
            slotsMenu.DarkPanel.SetActive(false);
        });
        MakeButton("BackButton", slots, slotsMenu.OnBackClicked);

        // The Slot prefab holds one row's three texts and three buttons. Its buttons are wired to
        // the SlotUI on that same prefab, and SlotsMenu receives the prefab as SlotPrefab.
        var slot = EngineHost.CreatePrefab("Slot");
        var slotUI = slot.AddComponent<SlotUI>();
        slotUI.SaveNameText = MakeText("SlotName", slot);
        slotUI.DateText = MakeText("SlotDate", slot);
        slotUI.SizeText = MakeText("SlotSize", slot);
        MakeButton("SlotButton", slot, slotUI.OnSlotClicked);
        MakeButton("DeleteSlotButton", slot, slotUI.OnDeleteClicked);
        MakeButton("ShareSlotButton", slot, slotUI.OnShareClicked);
        slotsMenu.SlotPrefab = slot;
    }

    private static void BuildMap()
    {
        var root = Make("TerrainRoot", null);
        // Both the root and the ground carry the Terrain tag. TerrainRootProxy on the ground
        // points back to the object that holds the Root.
        root.tag = "Terrain";
        root.AddComponent<Root>();
        var terrain = Make("Terrain", null);
        terrain.tag = "Terrain";
        // The ground is 100 by 100 and one unit thick. Centred at y -0.5, its top face lies at y
        // 0.
        MakeBox(terrain, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        terrain.AddComponent<TerrainRootProxy>().Root = root;

        var teleporter = Make("Teleporter", null);
        // The teleporter is a solid 2-unit cube centred at (20, 1, 20), so it spans y 0 to 2 and
        // rests on the ground. Its Point is the empty object at (0, 5, 0).
        teleporter.transform.position = new Vector3(20, 1, 20);
        MakeBox(teleporter, Vector3.zero, new Vector3(2, 2, 2));
        var point = Make("TeleportPoint", null);
        point.transform.position = new Vector3(0, 5, 0);
        teleporter.AddComponent<Teleporter>().Point = point.transform;

        var windmill = Make("Windmill", null);
        windmill.transform.position = new Vector3(-20, 3, 20);
        windmill.AddComponent<Rotate>();
        Make("ScreenshotCamera", null).AddComponent<CaptureScreenshot>();
    }

    private static void BuildGame()
    {
        // GameController is created first because almost every later step assigns one of its
        // fields.
        var game = Make("GameController", null).AddComponent<GameController>();
        var player = Make("Player", null);
        // The camera sits 0.6 above the player's origin, which puts it at (0, 1.6, -3) in world
        // space. The look command finds and moves its BuildController.
        player.transform.position = new Vector3(0, 1, -3);
        var camera = Make("PlayerCamera", player);
        camera.transform.localPosition = new Vector3(0, 0.6f, 0);
        var build = camera.AddComponent<BuildController>();
        // PreviewLayerMask holds only the Default layer. The preview boxes, which are on the
        // Preview layer, are not part of it.
        build.PreviewLayerMask = LayerMask.GetMask("Default");
        build.AudioSource = camera.AddComponent<AudioSource>();

        var ui = Make("GameUI", null);
        // The car UI, car camera, car controller and inventory popup all start hidden.
        var carUIObject = Make("CarUI", null, false);
        var carCamera = Make("CarCamera", null, false);
        var carControllerObject = Make("CarController", null, false);
        var inventoryObject = Make("InventoryPopup", null, false);

        var placeButton = MakeButton("PlaceButton", ui, build.Place);
        placeButton.gameObject.AddComponent<ButtonKeyboard>().KeyCode = KeyCode.E;
        var deleteButton = MakeButton("DeleteButton", ui, build.Delete);
        deleteButton.gameObject.AddComponent<ButtonKeyboard>().KeyCode = KeyCode.R;
        // The context buttons start hidden. BuildController gets their GameObjects, not their
        // Button components.
        build.EngineSetupButton = MakeButton("EngineSetupButton", ui, build.SetupEngineClicked, false).gameObject;
        build.SensorSetupButton = MakeButton("SensorSetupButton", ui, build.SetupSensorClicked, false).gameObject;
        build.EnterVehicleButton = MakeButton("EnterVehicleButton", ui, build.EnterVehicleClicked, false).gameObject;
        build.ToggleSwitcherButton = MakeButton("ToggleSwitcherButton", ui, build.ToggleSwitcherButtonClicked, false).gameObject;
        build.ToggleSwitcherButtonText = MakeText("ToggleSwitcherText", build.ToggleSwitcherButton);
        // PushButtonButton has no click listener. Its TCKButton identifier equals its name, so
        // "touch PushButtonButton 5" holds it for 5 frames.
        build.PushButtonButton = MakeButton("PushButtonButton", ui, null, false).gameObject;
        build.PushButtonButton.AddComponent<TCKButton>().identifier = "PushButtonButton";
        build.JetEngineSetupButton = MakeButton("JetEngineSetupButton", ui, build.SetupJetEngineClicked, false).gameObject;
        MakeButton("SaveButton", ui, game.OnSaveClicked);
        game.SaveStatusText = MakeText("SaveStatusText", ui);
        var social = ui.AddComponent<SocialButtons>();
        social.CaptureAndShareImage = ui.AddComponent<CaptureAndShareImage>();
        MakeButton("ShareButton", ui, social.OnShareClicked);
        MakeButton("RateButton", ui, social.OnRateClicked);

        // One PopupDarkBack is shared by the three setup popups and the inventory popup.
        var darkBack = Make("PopupDarkBack", null, false);
        var engineSetup = Make("EngineSetupPopup", null, false).AddComponent<EngineSetupPopup>();
        engineSetup.DarkBack = darkBack;
        // The slider ranges are: engine speed 0 to 30, jet force 0 to 100, sensor distance 1 to
        // 10.
        engineSetup.Slider = MakeSlider("EngineSpeedSlider", engineSetup.gameObject, 0, 30, engineSetup.OnSliderValueChanged);
        // The value text is filled once here, from the slider's value before any change.
        engineSetup.SpeedValueText = MakeText("EngineSpeedText", engineSetup.gameObject, engineSetup.Slider.value.ToString());
        MakeButton("CloseEngineSetupButton", engineSetup.gameObject, engineSetup.Close);
        build.EngineSetupPopup = engineSetup;
        var jetSetup = Make("JetEngineSetupPopup", null, false).AddComponent<JetEngineSetupPopup>();
        jetSetup.DarkBack = darkBack;
        jetSetup.Slider = MakeSlider("JetEngineForceSlider", jetSetup.gameObject, 0, 100, jetSetup.OnSliderValueChanged);
        jetSetup.ThrustValueText = MakeText("JetEngineForceText", jetSetup.gameObject, jetSetup.Slider.value.ToString());
        MakeButton("CloseJetEngineSetupButton", jetSetup.gameObject, jetSetup.Close);
        build.JetEngineSetupPopup = jetSetup;
        var sensorSetup = Make("SensorSetupPopup", null, false).AddComponent<SensorSetupPopup>();
        sensorSetup.DarkBack = darkBack;
        sensorSetup.Slider = MakeSlider("SensorDistanceSlider", sensorSetup.gameObject, 1, 10, sensorSetup.OnSliderValueChanged);
        sensorSetup.DistanceValueText = MakeText("SensorDistanceText", sensorSetup.gameObject, sensorSetup.Slider.value.ToString());
        sensorSetup.ModeValueText = MakeText("SensorModeText", sensorSetup.gameObject);
        MakeButton("SensorModeButton", sensorSetup.gameObject, sensorSetup.OnChangeModeClicked);
        MakeButton("CloseSensorSetupButton", sensorSetup.gameObject, sensorSetup.Close);
        build.SensorSetupPopup = sensorSetup;

        var popup = inventoryObject.AddComponent<InventoryPopup>();
        MakeButton("InventoryButton", ui, popup.ShowPopup);
        var inventory = Make("Inventory", null).AddComponent<Inventory>();
        // The loop adds one inventory entry for every ToolType except Nothing, in enum order. Each
        // entry has a blank Sprite and the same credit text and URL. For Engine the description
        // reads "A Engine for your machines.".
        foreach (ToolType type in Enum.GetValues(typeof(ToolType)))
        {
            if (type != ToolType.Nothing)
            {
                inventory.Items.Add(new ItemDescription
                {
                    Name = type.ToString(),
                    Description = "A " + type + " for your machines.",
                    Icon = new Sprite(),
                    CreditText = Consts.DMCreditsText,
                    CreditUrl = Consts.DMCreditsUrl,
                    ItemType = type
                });
            }
        }

        var quickPanel = Make("QuickAccessPanel", ui).AddComponent<QuickAccessPanel>();
        quickPanel.Inventory = inventory;
        quickPanel.BuildController = build;
        quickPanel.Selection = Make("QuickAccessSelection", quickPanel.gameObject).transform;
        quickPanel.Buttons = new GameObject[5];
        for (var i = 0; i < 5; i++)
        {
            // Copying i into index gives each lambda its own slot number. Capturing the loop
            // variable directly would make every button pass 5.
            var index = i;
            quickPanel.Buttons[i] = MakeButton("QuickSlot" + i, quickPanel.gameObject, () => quickPanel.OnButtonClicked(index)).gameObject;
        }
        game.QuickAccessPanel = quickPanel;

        popup.DarkBack = darkBack;
        popup.Inventory = inventory;
        // Only the first inventory slot button is built, inside InventoryGrid, and it gets no
        // listener here.
        popup.FirstButton = MakeButton("InventorySlot", Make("InventoryGrid", inventoryObject), null).gameObject;
        popup.ItemColor = Color.white;
        popup.EmptyColor = Color.clear;
        popup.Selection = Make("InventorySelection", inventoryObject).transform;
        popup.ItemName = MakeText("ItemName", inventoryObject);
        popup.ItemDescription = MakeText("ItemDescription", inventoryObject);
        popup.Credit = MakeText("ItemCredit", inventoryObject);
        MakeButton("AddToQuickAccessButton", inventoryObject, popup.OnAddToQuickAccessClick);
        MakeButton("CreditsButton", inventoryObject, popup.OnCreditsClicked);
        MakeButton("CloseInventoryButton", inventoryObject, popup.Close);
        var inventoryPanel = Make("QuickAccessInventoryPanel", inventoryObject).AddComponent<QuickAccessInventoryPanel>();
        inventoryPanel.Inventory = inventory;
        inventoryPanel.Buttons = new GameObject[5];
        for (var i = 0; i < 5; i++)
        {
            var index = i;
            // These five buttons call InventoryPopup's removal handler with their slot index, not
            // a method of the panel they sit in.
            inventoryPanel.Buttons[i] = MakeButton("InventoryQuickSlot" + i, inventoryPanel.gameObject, () => popup.OnQuickAccessItemRemovedClicked(index)).gameObject;
        }
        game.InventoryPopup = popup;
        game.QuickAccessInventoryPanel = inventoryPanel;

        var carUI = carUIObject.AddComponent<CarUI>();
        carUI.ButtonsRoot = Make("CarButtons", carUIObject).transform;
        // Each car button's TCKButton identifier equals its object name, so "touch CarUp 30" holds
        // CarUp for 30 frames.
        foreach (var identifier in new[] { "CarUp", "CarDown", "CarLeft", "CarRight", "CarExit" })
        {
            MakeButton(identifier, carUIObject, null).gameObject.AddComponent<TCKButton>().identifier = identifier;
        }
        // The switcher prefab has a Status image child, and its own Button sends clicks to its
        // SwitcherCarUIButton.
        var switcherButton = EngineHost.CreatePrefab("SwitcherCarButton");
        var switcherCarUIButton = switcherButton.AddComponent<SwitcherCarUIButton>();
        switcherCarUIButton.Status = Make("Status", switcherButton).AddComponent<Image>();
        switcherButton.AddComponent<Button>().onClick.AddListener(switcherCarUIButton.OnButtonClicked);
        carUI.SwitcherButtonPrefab = switcherButton;
        var pushButton = EngineHost.CreatePrefab("PushCarButton");
        // The PushCarButton prefab's TCKButton gets no identifier here.
        pushButton.AddComponent<TCKButton>();
        pushButton.AddComponent<ButtonCarUIButton>();
        carUI.ButtonButtonPrefab = pushButton;

        var carController = carControllerObject.AddComponent<CarController>();
        // The single CarController is shared by BuildController and GameController.
        build.CarController = carController;
        game.BuildController = build;
        game.CarController = carController;
        game.Player = player.transform;
        game.AudioSource = build.AudioSource;
        // CharacterController is given the player object itself, and AudioSource above is the
        // camera's one that BuildController also holds.
        game.CharacterController = player;
        game.CharacterUI = ui;
        game.CarCameraTarget = Make("CarCameraTarget", null).transform;
        game.CarCamera = carCamera;
        game.CarUI = carUIObject;

        // The preview sizes are: a 0.48 cube for blocks, just under the 0.5 block box; 0.3 by 0.3
        // by 0.02 for bearings; and 0.5 by 0.5 by 0.2 for wheels, the same as the tyre box.
        game.BlockPreview = MakePreview("BlockPreview", new Vector3(0.48f, 0.48f, 0.48f));
        game.BearingPreview = MakePreview("BearingPreview", new Vector3(0.3f, 0.3f, 0.02f));
        game.WheelPreview = MakePreview("WheelPreview", new Vector3(0.5f, 0.5f, 0.2f));
        MakePrefabs(game);
    }

    /// <summary>
    /// A trigger box on the Preview layer, so the aim rays pass through it.
    /// </summary>
    private static GameObject MakePreview(string name, Vector3 size)
    {
        var preview = Make(name, null);
        // The preview goes on the Preview layer with a trigger box. The Rigidbody is added because
        // Unity only sends trigger events when one of the two objects has a Rigidbody.
        preview.layer = LayerMask.NameToLayer("Preview");
        MakeBox(preview, Vector3.zero, size, true);
        preview.AddComponent<Rigidbody>();
        preview.AddComponent<Preview>();
        // The preview is deactivated only after all its components are added, so GameController
        // receives it already hidden.
        preview.SetActive(false);
        return preview;
    }

    private static void MakePrefabs(GameController game)
    {
        var line = EngineHost.CreatePrefab("Line");
        line.AddComponent<LineRenderer>();
        // The Line prefab's LineRendererInit gets a blank default Material.
        line.AddComponent<LineRendererInit>().DefaultMaterial = new Material();
        game.LinePrefab = line;

        var bearing = EngineHost.CreatePrefab("Bearing");
        // The disk child, not the prefab root, carries the collider, the Bearing layer and the
        // Bearing script. The Connection on the root points to the disk as MainObject.
        var disk = Make("BearingDisk", bearing);
        disk.layer = LayerMask.NameToLayer("Bearing");
        // A box 0.01 thick centred at z 0.005 spans z 0 to 0.01, so it starts flush with the
        // prefab's origin and extends forward.
        MakeBox(disk, new Vector3(0, 0, 0.005f), new Vector3(0.3f, 0.3f, 0.01f));
        var bearingScript = disk.AddComponent<Bearing>();
        bearingScript.RootObject = bearing;
        // RotationIcon is a hidden child of the root, not of the disk.
        bearingScript.RotationIcon = Make("RotationIcon", bearing, false);
        var bearingConnection = bearing.AddComponent<Connection>();
        bearingConnection.Type = ToolType.Bearing;
        bearingConnection.MainObject = disk;
        game.BearingPrefab = bearing;

        // Wheel and BigWheel are built the same way and differ only in their prefab names.
        game.WheelPrefab = MakeWheel("Wheel");
        game.BigWheelPrefab = MakeWheel("BigWheel");

        foreach (ToolType type in Enum.GetValues(typeof(ToolType)))
        {
            switch (type)
            {
                // These types get no entry in MultiblockPrefabs. Bearing and the two wheels have
                // their own prefab fields set above, Nothing is no part, and Connector gets no
                // prefab in this method.
                case ToolType.Nothing:
                case ToolType.Bearing:
                case ToolType.Wheel:
                case ToolType.BigWheel:
                case ToolType.Connector:
                    break;
                case ToolType.Engine:
                case ToolType.JetEngine:
                case ToolType.DriverSeat:
                case ToolType.Switch:
                case ToolType.Button:
                case ToolType.Sensor:
                    // Prefabs are added in enum order. Any ToolType not listed above falls through
                    // to default and becomes a plain block.
                    game.MultiblockPrefabs.Add(MakePart(type));
                    break;
                default:
                    game.MultiblockPrefabs.Add(MakeBlock(type));
                    break;
            }
        }
    }

    private static GameObject MakeWheel(string name)
    {
        var wheel = EngineHost.CreatePrefab(name);
        var tyre = Make("Tyre", wheel);
        // The tyre child carries the collider, and its Wheel points back to the prefab root
        // through RootObject.
        MakeBox(tyre, Vector3.zero, new Vector3(0.5f, 0.5f, 0.2f));
        tyre.AddComponent<Wheel>().RootObject = wheel;
        return wheel;
    }

    /// <summary>
    /// A building block: the block, its multiblock and its collider on one object, so wheels and
    /// bearings can be put on any face.
    /// </summary>
    private static GameObject MakeBlock(ToolType type)
    {
        // The prefab is named after its type, for example "Engine". The prefab object itself is
        // the block object.
        var prefab = EngineHost.CreatePrefab(type.ToString());
        MakeMultiBlock(prefab, type, prefab);
        return prefab;
    }

    /// <summary>
    /// A half-unit box with the multiblock of that type, whose one grid block sits on blockObject.
    /// </summary>
    private static MultiBlock MakeMultiBlock(GameObject prefab, ToolType type, GameObject blockObject)
    {
        // The box is centred on the prefab, so each of its faces lies 0.25 from the centre.
        MakeBox(prefab, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
        var multiblock = prefab.AddComponent<MultiBlock>();
        multiblock.ItemType = type;
        var block = blockObject.AddComponent<Block>();
        block.MultiBlock = multiblock;
        // Each multiblock built here holds exactly one Block.
        multiblock.Blocks.Add(block);
        return multiblock;
    }

    /// <summary>
    /// A working part: its collider, multiblock, part script and Connection on one object and its
    /// grid block below it.
    /// </summary>
    private static GameObject MakePart(ToolType type)
    {
        var prefab = EngineHost.CreatePrefab(type.ToString());
        // For parts, the Block sits on a separate child named "Block". Make sets no position, so
        // that child stays at the prefab's origin.
        var multiblock = MakeMultiBlock(prefab, type, Make("Block", prefab));
        var connection = prefab.AddComponent<Connection>();
        connection.Type = type;
        connection.MainObject = prefab;
        // The multiblock and, for a driver seat, the DriverSeat both reference this same
        // Connection.
        multiblock.Connection = connection;
        switch (type)
        {
            case ToolType.Engine:
                prefab.AddComponent<Engine>();
                break;
            case ToolType.JetEngine:
                prefab.AddComponent<JetEngine>();
                var flame = prefab.AddComponent<JetEngineInit>();
                flame.FlameRenderer = Make("Flame", prefab).AddComponent<MeshRenderer>();
                // The flame gets its own MeshRenderer child and an orange default material.
                flame.FlameMaterialDefault = new Material { color = new Color(1, 0.5f, 0) };
                break;
            case ToolType.DriverSeat:
                prefab.AddComponent<DriverSeat>().Connection = connection;
                break;
            case ToolType.Switch:
                var switcher = prefab.AddComponent<Switcher>();
                switcher.OnLamp = Make("OnLamp", prefab).AddComponent<MeshRenderer>();
                switcher.OffLamp = Make("OffLamp", prefab).AddComponent<MeshRenderer>();
                switcher.OnLampOn = new Material { color = Color.green };
                switcher.OnLampOff = new Material { color = Color.black };
                switcher.OffLampOn = new Material { color = Color.red };
                switcher.OffLampOff = new Material { color = Color.black };
                switcher.IndexText = Make("IndexText", prefab).AddComponent<TextMesh>();
                // Switch and Button parts both start with Index -1.
                switcher.Index = -1;
                break;
            case ToolType.Button:
                var button = prefab.AddComponent<PushButton>();
                button.IndexText = Make("IndexText", prefab).AddComponent<TextMesh>();
                button.Index = -1;
                break;
            case ToolType.Sensor:
                var sensor = prefab.AddComponent<Sensor>();
                sensor.Lamp = Make("Lamp", prefab).AddComponent<MeshRenderer>();
                sensor.LampOn = new Material { color = Color.green };
                sensor.LampOff = new Material { color = Color.black };
                sensor.Ray = Make("Ray", prefab).transform;
                // The ray origin sits at local y 0.26, which is 0.01 above the box's top face at
                // 0.25.
                sensor.Ray.localPosition = new Vector3(0, 0.26f, 0);
                // RaycastLayerMask holds only the Default layer.
                sensor.RaycastLayerMask = LayerMask.GetMask("Default");
                break;
        }
        return prefab;
    }
}
