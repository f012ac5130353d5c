// The start plays Unity's part: it builds in code the scene and prefabs that Unity would load
// (../shared/SCENE.md), in their plainest form, with the serialized fields set. Art is blank.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the scene's key objects and prefab arrays, all filled by Create, so callers such as Host
/// can reach them without searching the scene by name.
/// </summary>
public class GameScene
{
    public GameObject GameManager, Machine, Generator, Spawner, Cluster, Defusable;
    public GameObject PlayerPrefab, SplashPrefab, DeactivatorPrefab;
    /// <summary>
    /// Each array is in id order, so entry i is the prefab built with id i. MachineData picks
    /// MachinePrefabs[id], and the item and generator classes name entries 0 and 1, so the order
    /// must follow the ids.
    /// </summary>
    public GameObject[] ItemPrefabs, MachinePrefabs, GeneratorPrefabs, QuestPrefabs;
    /// <summary>
    /// One shared material for every renderer that Box adds. Because it is static, every GameScene
    /// built in the process uses the same instance.
    /// </summary>
    static readonly Material blank = new Material { name = "Blank" };

    /// <summary>
    /// Resets Engine, then runs Create between Engine.BeginLoad and Engine.EndLoad, so every object
    /// and prefab is made inside that bracket. Host calls this once, from its field initializer.
    /// </summary>
    public static GameScene Build()
    {
        Engine.Reset();
        Engine.BeginLoad();
        var scene = new GameScene();
        scene.Create();
        Engine.EndLoad();
        return scene;
    }

    /// <summary>
    /// Walks from the runtime type up through each base type with DeclaredOnly, because GetField on
    /// a derived type does not return private fields declared in a base class. The first type that
    /// declares the name wins.
    /// </summary>
    static FieldInfo FieldOf(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo info)
                return info;
        // When no type in the chain declares the name, Set and Field call on null and throw
        // NullReferenceException, so a misspelt field name fails while the scene is built.
        return null;
    }

    // Sets serialized fields by name, as the inspector would.
    public static T Set<T>(T target, params (string field, object value)[] fields)
    {
        // Pairs are applied in the order given, and a value that cannot be assigned to the field's
        // type makes SetValue throw ArgumentException. Returning target lets a call wrap
        // AddComponent, as in Set(item.AddComponent<ObjectBehaviour>(), ...).
        foreach (var (field, value) in fields) FieldOf(target, field).SetValue(target, value);
        return target;
    }

    // Reads a field by name, as the inspector shows it.
    public static object Field(object target, string field) => FieldOf(target, field).GetValue(target);

    /// <summary>
    /// Parenting uses worldPositionStays false and localPosition is set afterwards, so position is
    /// always relative to the parent: a child at (0, 1, 0) sits one unit above it, and for a root
    /// object it is the world position. A null tag leaves the default tag.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, Vector3 position = default, string tag = null, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>
    /// Puts RectTransform ahead of the given types so UI objects are created with it. The parent
    /// may be null, as for the root MenuCanvas.
    /// </summary>
    static GameObject UI(string name, GameObject parent, params Type[] types) => Obj(name, parent, default, null, types.Prepend(typeof(RectTransform)).ToArray());

    /// <summary>
    /// Text defaults to empty, and Host.Screen skips empty labels, so such a label stays off the
    /// printed screen until code sets its text.
    /// </summary>
    static TextMeshProUGUI Label(string name, GameObject parent, string text = "")
    {
        TextMeshProUGUI label = UI(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The button carries an Image, which the colour swatches tint, and a child label named name +
    /// "Text". Host's click command finds the button by name and invokes onClick.
    /// </summary>
    static Button Button(string name, GameObject parent, string text)
    {
        GameObject button = UI(name, parent, typeof(Image), typeof(Button));
        Label(name + "Text", button, text);
        return button.GetComponent<Button>();
    }

    /// <summary>
    /// Every box also gets a MeshRenderer with the blank material, so each collider made here is
    /// drawn too. The box is placed in local space: center (0, 1, 0) with size (1, 2, 1) spans y 0
    /// to 2.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        (box.center, box.size) = (center, size);
        go.AddComponent<MeshRenderer>().sharedMaterial = blank;
        return box;
    }

    /// <summary>
    /// Builds a parentless object at the origin and returns what Engine.MakePrefab returns. Create
    /// then adds the remaining children and components to that returned object.
    /// </summary>
    static GameObject Prefab(string name, params Type[] types) => Engine.MakePrefab(Obj(name, null, default, null, types));

    /// <summary>
    /// Copies the prefab at position with no rotation and gives it a fixed name, since Host finds
    /// scene objects by name through GameObject.Find.
    /// </summary>
    static GameObject Place(GameObject prefab, string name, Vector3 position)
    {
        GameObject go = Object.Instantiate(prefab, position, Quaternion.identity);
        go.name = name;
        return go;
    }

    /// <summary>
    /// Order matters here. The prefab arrays are filled before the managers and Place calls that
    /// read them, and slots is built before CreatePlayer and the GameManager, which both receive
    /// that one array.
    /// </summary>
    void Create()
    {
        int groundLayer = LayerMask.NameToLayer("Ground"), objectsLayer = LayerMask.NameToLayer("Objects");

        // Items: a raw item that refines into a second one
        ItemPrefabs = new[] { ItemPrefab("Scrap", 0), ItemPrefab("Alloy", 1) };
        // The id becomes objectIndex. Here it equals the prefab's place in ItemPrefabs and the
        // itemId of the matching ItemClass.
        GameObject ItemPrefab(string name, int id)
        {
            GameObject item = Prefab(name, typeof(NetworkObject));
            Set(item.AddComponent<ObjectBehaviour>(), ("objectIndex", id));
            item.AddComponent<FollowTransform>();
            GameObject model = Obj("Model", item, default, "Object");
            model.layer = objectsLayer;
            // A half-unit box centred 0.25 up spans y 0 to 0.5, so it rests on the ground, whose
            // top face is at y 0.
            Box(model, new Vector3(0, 0.25f, 0), Vector3.one * 0.5f);
            return item;
        }

        // Only ids 0 to 2 are built here. Id 3, the Deactivator, is its own prefab, and
        // MachineData maps that id to it.
        MachinePrefabs = new[] { MachinePrefab("Machine", 0), MachinePrefab("Fabricator", 1), MachinePrefab("BoltCache", 2) };
        GameObject MachinePrefab(string name, int id)
        {
            GameObject machine = Prefab(name, typeof(NetworkObject));
            Set(machine.AddComponent<MachineBehaviour>(), ("machineId", id));
            // A 1.5 by 2 by 1.5 box centred at y 1 spans y 0 to 2, so the canvas below, at y 2.5,
            // sits half a unit above it.
            Box(Obj("Model", machine, default, "Machine"), new Vector3(0, 1, 0), new Vector3(1.5f, 2, 1.5f));
            GameObject canvas = UI("Canvas", machine, typeof(Canvas));
            canvas.transform.localPosition = new Vector3(0, 2.5f, 0);
            Label("CurEnergyLabel", canvas);
            // The bar starts inactive and the NoEnergy sprite starts enabled, so Host.Screen shows
            // [NoEnergy] and no bar for a new machine until other code changes them.
            UI("ProgressBar", canvas, typeof(Slider)).SetActive(false);
            UI("NoEnergy", canvas, typeof(SpriteRenderer));
            // The point is 1.2 units along -z, past the box's half-depth of 0.75, so it lies
            // outside the machine.
            Obj("OutputPos", machine, new Vector3(0, 0, -1.2f));
            return machine;
        }

        // Its components are given at creation. Unlike the other machines it gets no
        // MachineBehaviour, no Box collider and no Machine-tagged model.
        DeactivatorPrefab = Prefab("Deactivator", typeof(NetworkObject), typeof(DeactivatorBehaviour));
        Obj("planet-ring", Obj("model", DeactivatorPrefab), new Vector3(0, 1, 0), null, typeof(MeshRenderer));
        Obj("DecalProjector", DeactivatorPrefab, default, null, typeof(DecalProjector));

        GeneratorPrefabs = new[] { GeneratorPrefab("RangeExtender", 0), GeneratorPrefab("RangeAmplifier", 1) };
        GameObject GeneratorPrefab(string name, int id)
        {
            GameObject generator = Prefab(name, typeof(NetworkObject));
            Set(generator.AddComponent<GeneratorBehaviour>(), ("generatorId", id));
            Box(Obj("Model", generator, default, "Generator"), new Vector3(0, 1, 0), new Vector3(1.5f, 2, 1.5f));
            // The range decal starts disabled.
            Obj("DecalProjector", generator, default, "Decal", typeof(DecalProjector)).GetComponent<DecalProjector>().enabled = false;
            GameObject canvas = UI("Canvas", generator, typeof(Canvas));
            UI("NoEnergy", canvas, typeof(SpriteRenderer));
            // HasEnergy starts disabled while NoEnergy starts enabled, so the screen shows
            // [NoEnergy] for a new generator.
            UI("HasEnergy", canvas, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
            return generator;
        }

        // RectTransform, Canvas and RectMask2D sit on the prefab root itself, and that mask is
        // handed to SplashUnlockBehaviour below.
        SplashPrefab = Prefab("UnlockSplash", typeof(RectTransform), typeof(Canvas), typeof(RectMask2D));
        // Fills splashText with the message, and fills backgroundImage, splashLabel and mask with
        // objects made in the same call. The finished prefab becomes Defusable's only completion
        // prefab.
        Set(SplashPrefab.AddComponent<SplashUnlockBehaviour>(), ("splashText", "New build unlocked: Bolt Cache"),
            ("backgroundImage", UI("Background", SplashPrefab, typeof(Image)).GetComponent<Image>()),
            ("splashLabel", Label("SplashLabel", SplashPrefab)), ("mask", SplashPrefab.GetComponent<RectMask2D>()));
        // Softness is 20 on x and 0 on y.
        SplashPrefab.GetComponent<RectMask2D>().softness = new Vector2Int(20, 0);

        // Quests: a row for the quest grid, and quests of two steps each
        GameObject questRow = Prefab("QuestRow", typeof(RectTransform), typeof(NetworkObject));
        // Both row labels start empty, so a row prints nothing in Host.Screen until its text is
        // set.
        Label("QuestName", questRow);
        Label("QuestDescription", questRow);
        QuestPrefabs = new[] {
            QuestPrefab("First Bolts", "Pick up scrap at the spawner", "Sell it at the Machine"),
            QuestPrefab("Refinery", "Build a Fabricator", "Refine scrap into alloy") };
        // Each step becomes its own QuestStep prefab holding one description, and questStepPrefab
        // keeps the steps in the order given. For example, "First Bolts" gets two step prefabs:
        // picking up scrap, then selling it.
        GameObject QuestPrefab(string questName, params string[] steps)
        {
            GameObject quest = Prefab("Quest", typeof(NetworkObject));
            // ToArray makes the step prefabs now. Select alone is lazy and would make a fresh set
            // each time the sequence was read.
            GameObject[] stepPrefabs = steps.Select(step => Prefab("QuestStep")).ToArray();
            for (int i = 0; i < steps.Length; i++) Set(stepPrefabs[i].AddComponent<QuestStep>(), ("stepDescription", steps[i]));
            Set(quest.AddComponent<QuestBehaviour>(), ("questName", questName), ("questStepPrefab", stepPrefabs));
            return quest;
        }

        // Each tuple is (buildType, buildIndex, unlocked). Of the eight slots, the fifth, (0, 2),
        // and the last two, both (0, 0), start locked.
        var slots = new[] { (0, 0, true), (0, 1, true), (1, 0, true), (1, 1, true), (0, 2, false), (0, 3, true), (0, 0, false), (0, 0, false) }
            .Select(s => new Slots { buildType = s.Item1, buildIndex = s.Item2, unlocked = s.Item3 }).ToArray();
        // The player is built before the NetworkManager, which is handed this prefab below.
        PlayerPrefab = CreatePlayer(slots);

        // The scene
        Obj("MenuCamera", null, new Vector3(0, 5, -10), null, typeof(Camera));
        // Host.Screen finds this object by the name "NetworkManager" to read the transport's
        // address.
        GameObject networkManager = Obj("NetworkManager", null, default, null, typeof(NetworkManager), typeof(UnityTransport));
        // NetworkManager instantiates this prefab and spawns it for the local client when started
        // as a host.
        networkManager.GetComponent<NetworkManager>().NetworkConfig.PlayerPrefab = PlayerPrefab;
        CreateMenu();

        // Dissolver finds this object through the "GameManager" tag to fetch the dissolve
        // material.
        GameManager = Obj("GameManager", null, default, "GameManager", typeof(NetworkObject));
        Obj("QuestList", GameManager, default, "QuestList");
        GameObject questCanvas = UI("Canvas", GameManager, typeof(Canvas));
        // The canvas starts disabled, and Host.Screen hides everything under a disabled canvas, so
        // the quest panel prints nothing until the canvas is enabled.
        questCanvas.GetComponent<Canvas>().enabled = false;
        // The "QuestGrid" tag goes on the innermost object, three levels under the canvas.
        UI("QuestGrid", UI("QuestScroll", UI("QuestPanel", questCanvas))).tag = "QuestGrid";
        // buildSlots receives the same array as the player's BuildSelectionManager, so both
        // managers see one set of Slots objects.
        Set(GameManager.AddComponent<GameManager>(), ("dissolveMaterial", new Material { name = "Dissolve" }), ("buildSlots", slots));
        // Four entries, whose ids 0 to 3 equal their positions in the array.
        Set(GameManager.AddComponent<MachineManager>(), ("machineClass", new[] {
            MachineData("Machine", 0, 10, 5, "Takes an item for its value in bolts"),
            MachineData("Fabricator", 1, 10, 5, "Refines an item into a better one"),
            MachineData("Bolt Cache", 2, 20, 2, "Stores bolts"),
            MachineData("Deactivator", 3, 15, 0, "Defuses hazards in its range") }));
        // Arguments run name, id, cost, energy cost, description. Ids under 3 take
        // MachinePrefabs[id], so "Bolt Cache" (2) gets the BoltCache prefab and "Deactivator" (3)
        // gets DeactivatorPrefab.
        MachineClass MachineData(string name, int id, int cost, int energy, string description) => new MachineClass {
            machineName = name, machineId = id, machineCost = cost, machineEnergyCost = energy, machineDescription = description,
            machinePrefab = id < 3 ? MachinePrefabs[id] : DeactivatorPrefab };
        Set(GameManager.AddComponent<GeneratorManager>(), ("generatorClass", new[] {
            new GeneratorClass { generatorName = "Range Extender", generatorId = 0, generatorCost = 10, generatorMaxOutput = 10, generatorRange = 8,
                generatorPrefab = GeneratorPrefabs[0], generatorDescription = "Powers machines far away" },
            new GeneratorClass { generatorName = "Range Amplifier", generatorId = 1, generatorCost = 20, generatorMaxOutput = 20, generatorRange = 5,
                generatorPrefab = GeneratorPrefabs[1], generatorDescription = "Powers more machines nearby" } }));
        // Scrap (id 0) refines into refinedObjectId 1, Alloy, with refiningTime 2. Alloy sets no
        // refining fields.
        Set(GameManager.AddComponent<ItemManager>(), ("itemClass", new[] {
            new ItemClass { itemName = "Scrap", itemId = 0, itemValue = 5, isRefinable = true, refinedObjectId = 1, refiningTime = 2, itemPrefab = ItemPrefabs[0] },
            new ItemClass { itemName = "Alloy", itemId = 1, itemValue = 15, itemPrefab = ItemPrefabs[1] } }));
        Set(GameManager.AddComponent<QuestManager>(), ("questPrefabs", QuestPrefabs), ("questRowPrefab", questRow));

        GameObject ground = Obj("Ground", null, default, null);
        ground.layer = groundLayer;
        // A 100 by 1 by 100 box centred at y -0.5 has its top face at y 0, which is where the item
        // and machine boxes start.
        Box(ground, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));

        // The placed machine and generator stand 6 units apart on x, both 2 along z.
        Machine = Place(MachinePrefabs[0], "Machine", new Vector3(3, 0, 2));
        Generator = Place(GeneratorPrefabs[0], "Generator", new Vector3(-3, 0, 2));

        Spawner = Obj("ItemSpawner", null, new Vector3(0, 0, 3), null, typeof(NetworkObject));
        Set(Spawner.AddComponent<SpawnerBehaviour>(), ("spawnLimit", 3), ("spawnTime", 1f),
            ("minSpawnPosition", new Vector3(-1, 0, -0.5f)), ("maxSpawnPosition", new Vector3(1, 0, 0.5f)),
            ("spawnObjectStruct", new[] { new SpawnObjectStruct { objectId = 0, priority = 3 }, new SpawnObjectStruct { objectId = 1, priority = 1 } }));

        Cluster = Obj("PollutionCluster", null, new Vector3(0, 0, 12), null, typeof(NetworkObject), typeof(Volume));
        Cluster.AddComponent<BoxCollider>().isTrigger = true;
        // GetComponent returns the collider added just above, which starts disabled.
        Cluster.GetComponent<BoxCollider>().enabled = false;
        Obj("PollutionCloudParticle", Cluster, default, null, typeof(ParticleSystem));
        Set(Obj("CrumblingDustParticle", Cluster, default, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>(), ("loop", false));
        Obj("Decal", Cluster, default, null, typeof(DecalProjector)).GetComponent<DecalProjector>().enabled = false;
        // Spawn points are children of the cluster, so their positions are local: SpawnPoint1 ends
        // up at (-1.5, 0, 12) in the world. Names count from 1 because of i + 1.
        Transform[] spawnPoints = new[] { new Vector3(-1.5f, 0, 0), new Vector3(1.5f, 0, 0), new Vector3(0, 0, 1.5f) }
            .Select((p, i) => Obj("SpawnPoint" + (i + 1), Cluster, p).transform).ToArray();
        Set(Cluster.AddComponent<ClusterBehaviour>(), ("spawnPoints", spawnPoints), ("objectId", 0), ("isPollutable", true));

        // Unlike the other gameplay objects, Defusable has no NetworkObject.
        Defusable = Obj("Defusable", null, new Vector3(-4, 0, 5), "Defusable");
        GameObject defusableCanvas = UI("Canvas", Defusable, typeof(Canvas));
        Obj("Core", Defusable, new Vector3(0, 1, 0), null, typeof(MeshRenderer), typeof(ObjectRotator));
        GameObject sparks = Obj("Sparks", Defusable, default, null, typeof(ParticleSystem));
        // The sparks are started here, so they are already playing in the built scene.
        sparks.GetComponent<ParticleSystem>().Play();
        // The Status label starts at "ON", and the sparks and the Glow object together form
        // activeEffects.
        Set(Defusable.AddComponent<DefusableBehaviour>(), ("health", 8f), ("unlockBuild", 4), ("completionPrefabs", new[] { SplashPrefab }),
            ("activeEffects", new[] { sparks, Obj("Glow", Defusable, new Vector3(0, 2, 0), null, typeof(MeshRenderer)) }),
            ("statusLabel", Label("Status", defusableCanvas, "ON")), ("progressBar", UI("HealthBar", defusableCanvas, typeof(Slider)).GetComponent<Slider>()));
    }

    /// <summary>
    /// Builds the start menu. The address field and the four network buttons go under "Menu", while
    /// the name field, colour button and colour wheel go beside it under the canvas root.
    /// </summary>
    void CreateMenu()
    {
        GameObject menu = UI("MenuCanvas", null, typeof(Canvas));
        GameObject ui = UI("Menu", menu);
        // The address field starts with the same address that UnityTransport's ConnectionData has
        // by default.
        Set(UI("IPInput", ui).AddComponent<TMP_InputField>(), ("text", "127.0.0.1"));
        Button server = Button("ServerBtn", ui, "Server"), host = Button("HostBtn", ui, "Host"), client = Button("ClientBtn", ui, "Client"), quit = Button("QuitBtn", ui, "Quit");
        UI("PlayerNameInput", menu).AddComponent<TMP_InputField>();
        // The colour button sits outside ColorWheel, so ColorPaletteController does not wire it as
        // a swatch.
        Button colorButton = Button("PlayerColorPickerBtn", menu, "Colour");
        GameObject wheel = UI("ColorWheel", menu);
        Image picked = UI("PickedColor", wheel, typeof(Image)).GetComponent<Image>();
        // Starting colour channels: red 130 / 255 ≈ 0.51, green 160 / 255 ≈ 0.627, blue 176 / 255
        // ≈ 0.69.
        picked.color = new Color(130 / 255f, 160 / 255f, 176 / 255f);
        // Each swatch is a Button named after its colour, with its Image tinted that colour. That
        // tint is what ColorPaletteController copies when the swatch is clicked.
        foreach (var (name, color) in new[] { ("Red", Color.red), ("Green", Color.green), ("Blue", Color.blue), ("Yellow", Color.yellow) })
            Button(name, wheel, name).GetComponent<Image>().color = color;
        Set(wheel.AddComponent<ColorPaletteController>(), ("pickedColorImage", picked));
        Set(ui.AddComponent<NetworkManagerUI>(), ("serverBtn", server), ("hostBtn", host), ("clientBtn", client), ("quitBtn", quit),
            ("colorPickerBtn", colorButton), ("colorWheel", wheel));
    }

    /// <summary>
    /// The "Player" tag and the NetworkObject are what Host.Player uses to find the locally owned
    /// copy of this prefab.
    /// </summary>
    GameObject CreatePlayer(Slots[] slots)
    {
        GameObject player = Prefab("Player", typeof(NetworkObject), typeof(PlayerBehaviour), typeof(PlayerUIManager));
        player.tag = "Player";
        GameObject spawnedObject = Prefab("SpawnedObject", typeof(NetworkObject), typeof(MeshRenderer));
        // PlayerNetwork receives the spawned-object prefab's transform, not its GameObject.
        Set(player.AddComponent<PlayerNetwork>(), ("spawnedObjectPrefab", spawnedObject.transform));

        // The camera root sits at eye height 1.6. Its camera and listener start disabled, so
        // Host.Screen lists no player camera until code enables it.
        GameObject cameraRoot = Obj("PlayerCameraRoot", player, new Vector3(0, 1.6f, 0), null, typeof(Camera), typeof(AudioListener));
        cameraRoot.GetComponent<Camera>().enabled = false;
        cameraRoot.GetComponent<AudioListener>().enabled = false;
        // ItemHolder is a child of the camera root, so it turns with the view that Host.Look sets.
        Obj("ItemHolder", cameraRoot, new Vector3(0.4f, -0.4f, 0.9f));
        Obj("DropPos", player, new Vector3(0, 0, 1.5f));

        GameObject canvas = UI("PlayerCanvas", player, typeof(Canvas));
        Label("InteractionText", canvas, "Press E to interact");
        Label("BoltCounter", canvas, "0");
        GameObject buildMode = UI("BuildMode", canvas);
        buildMode.SetActive(false);
        GameObject selection = UI("BuildSelection", buildMode, typeof(RectMask2D));
        // Centres the selection on the screen size read at build time, and the prefab keeps that
        // position.
        selection.transform.localPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        GameObject select = UI("Select", selection, typeof(Image));
        // One slot object per entry, Slot1 to Slot8. Each SelectionSlotBehaviour gets copies of
        // the entry's three values, not the Slots object itself.
        for (int i = 0; i < slots.Length; i++)
            Set(UI("Slot" + (i + 1), selection, typeof(Image)).AddComponent<SelectionSlotBehaviour>(),
                ("buildType", slots[i].buildType), ("buildIndex", slots[i].buildIndex), ("unlocked", slots[i].unlocked));
        UI("BoltIcon", UI("DescriptionPanel", selection), typeof(Image));
        Set(selection.AddComponent<BuildSelectionManager>(), ("selectObject", select.transform), ("slots", slots),
            ("buildNameLabel", Label("BuildName", selection)), ("buildDescriptionLabel", Label("BuildDescription", selection)),
            ("buildCostLabel", Label("BuildCost", selection)));
        GameObject demolishMode = UI("DemolishMode", canvas);
        demolishMode.SetActive(false);
        Label("DemolishText", demolishMode, "Press E to demolish");

        // The player name label sits on its own canvas and stays empty until set.
        Label("PlayerName", UI("DisplayCanvas", player, typeof(Canvas)));
        GameObject capsule = Obj("Capsule", player);
        // A 1 by 2 by 1 box spanning y 0 to 2. Host.Screen reads the colour of Capsule/Body, so
        // renaming either object breaks that line.
        Box(capsule, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        Obj("Body", capsule, new Vector3(0, 1, 0), null, typeof(MeshRenderer));

        // Blueprints in the order PlayerBehaviour.Start reads them
        GameObject blueprints = Obj("Blueprints", player);
        // These costs are text copies of the MachineClass and GeneratorClass costs (10, 10, 10,
        // 20, 20, 15) and must be changed along with them.
        foreach (var (name, cost, generator) in new[] { ("Machine", 10, false), ("Fabricator", 10, false), ("RangeExtender", 10, true),
            ("RangeAmplifier", 20, true), ("BoltCache", 20, false), ("Deactivator", 15, false) })
        {
            GameObject blueprint = Obj(name + "Blueprint", blueprints);
            Label("CostLabel", Obj("Cost", UI("Canvas", blueprint, typeof(Canvas))), cost.ToString());
            // Only the two generator blueprints get a range decal.
            if (generator) Obj("DecalProjector", blueprint, default, null, typeof(DecalProjector));
            // Every blueprint starts inactive.
            blueprint.SetActive(false);
        }
        return player;
    }
}
