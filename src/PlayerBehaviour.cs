using UnityEngine;
using TMPro;
using Unity.Netcode;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Per-player input for picking up, dropping, building and demolishing, plus syncing of name and
/// colour. Input is handled only on the owning client.
/// </summary>
public class PlayerBehaviour : NetworkBehaviour
{
    private Transform cameraRoot;
    private Transform itemHolder;
    private Transform interactionText;
    private Transform dropPos;
    private Transform heldItem;
    private Transform canvas;

    private string playerName = "";
    private Color playerColor = new Color(130f / 255f, 160f / 255f, 176f / 255f); // Default color

    private GameManager gameManager;
    private TextMeshProUGUI boltCounterLabel;


    [SerializeField]
    private bool isHoldingItem = false;
    [SerializeField]
    private bool buildMode = false;
    [SerializeField]
    private bool demolishMode = false;

    /// <summary>
    /// True while the player is choosing a build type. During that time the cursor is free and no
    /// blueprint is placed.
    /// </summary>
    private bool buildSelection = false;
    private int buildIndex = 0;
    private int buildType = 0;
    /// <summary>
    /// The first index is the build type (0 machines, 1 generators) and the second is the build
    /// index. Only six slots are filled, so [1,2] and [1,3] stay null, which is why every loop over
    /// this array checks for null.
    /// </summary>
    private GameObject[,] blueprints = new GameObject[2, 4];

    void Start()
    {
        // Get the camera-root gameobject, its child transform ItemHolder and player canvas under the player object
        cameraRoot = transform.Find("PlayerCameraRoot");
        itemHolder = cameraRoot.transform.Find("ItemHolder");
        dropPos = transform.Find("DropPos");
        canvas = transform.Find("PlayerCanvas");

        // Get interaction text in canvas
        interactionText = canvas.transform.Find("InteractionText");

        // The in-game ui element displaying the current lightbolt total amount in game
        boltCounterLabel = canvas.transform.Find("BoltCounter").GetComponent<TextMeshProUGUI>();
        // Find game manager
        if (gameManager == null)
        {
            // Only looked up if OnNetworkSpawn has not already found it. A scene without a
            // GameManager-tagged object throws here.
            gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        }
        gameManager.GetComponentInChildren<Canvas>().enabled = true;

        // Set up prefab labels
        blueprints[0, 0] = transform.Find("Blueprints").GetChild(0).gameObject;
        blueprints[0, 1] = transform.Find("Blueprints").GetChild(1).gameObject;
        // Slots follow child order under "Blueprints": children 2 and 3 are the generators, and
        // children 4 and 5 are machine slots 2 and 3. Reordering the hierarchy changes which
        // blueprint each key shows.
        blueprints[1, 0] = transform.Find("Blueprints").GetChild(2).gameObject;
        blueprints[1, 1] = transform.Find("Blueprints").GetChild(3).gameObject;
        blueprints[0, 2] = transform.Find("Blueprints").GetChild(4).gameObject;
        blueprints[0, 3] = transform.Find("Blueprints").GetChild(5).gameObject;

        float cost = gameManager.transform.GetComponent<MachineManager>().GetMachine(0).machineCost;
        // This label text is parsed back as the build cost when Update colours labels red or
        // white. The labels of [0,2] and [0,3] are not written here, so they compare against
        // whatever text the prefab already carries.
        blueprints[0, 0].transform.Find("Canvas").transform.Find("Cost").transform.Find("CostLabel").GetComponent<TextMeshProUGUI>().text = cost.ToString();

        cost = gameManager.transform.GetComponent<MachineManager>().GetMachine(1).machineCost;
        blueprints[0, 1].transform.Find("Canvas").transform.Find("Cost").transform.Find("CostLabel").GetComponent<TextMeshProUGUI>().text = cost.ToString();

        float projSize = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(0).generatorRange;
        // Range is treated as a radius, so the projector spans the diameter. For example, a range
        // of 6 gives a 12 by 12 footprint with a depth of 1.
        blueprints[1, 0].transform.Find("DecalProjector").GetComponent<DecalProjector>().size = new Vector3(projSize * 2, projSize * 2, 1f);
        cost = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(0).generatorCost;
        blueprints[1, 0].transform.Find("Canvas").transform.Find("Cost").transform.Find("CostLabel").GetComponent<TextMeshProUGUI>().text = cost.ToString();

        projSize = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(1).generatorRange;
        blueprints[1, 1].transform.Find("DecalProjector").GetComponent<DecalProjector>().size = new Vector3(projSize * 2, projSize * 2, 1f);
        cost = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(1).generatorCost;
        blueprints[1, 1].transform.Find("Canvas").transform.Find("Cost").transform.Find("CostLabel").GetComponent<TextMeshProUGUI>().text = cost.ToString();
    }

    void Update()
    {
        // If not own player, return before any functionality is in use
        if (!IsOwner) { return; }

        // Check  if player character has no name inputed (if it hasnt been set yet)
        if (playerName == "")
        {
            // Set player name
            playerName = GameObject.Find("PlayerNameInput").GetComponent<TMP_InputField>().text;
            // Set the selected player color
            playerColor = GameObject.Find("PlayerColorPickerBtn").GetComponent<Image>().color;

            // Set display name text
            transform.Find("DisplayCanvas").Find("PlayerName").GetComponent<TextMeshProUGUI>().text = playerName;
            // Set character color
            transform.Find("Capsule").GetComponent<MeshRenderer>().material.color = playerColor;

            // Call to server to update character default name and color to server and all players
            SetPlayerCharacterServerRpc(GetComponent<NetworkObject>(), playerName, playerColor);
        }

        // Cursor turns visible while in build type-selection mode
        Cursor.visible = buildSelection;
        // Locks the cursor for mouse-look unless the player is choosing a build type.
        if (!buildSelection)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }

        // Disable interaction text by default
        interactionText.GetComponent<TextMeshProUGUI>().enabled = false;


        // In demolish mode the build panel is always hidden. Outside it, the build panel follows
        // buildMode and the demolish panel stays off.
        if (!demolishMode)
        {
            // While not in demolish mode, set build mode activity to current build-active state
            canvas.transform.Find("BuildMode").gameObject.SetActive(buildMode);
            canvas.transform.Find("DemolishMode").gameObject.SetActive(demolishMode);
        }
        else
        {
            // Otherwise toggle between demolish and build mode
            canvas.transform.Find("BuildMode").gameObject.SetActive(!demolishMode);
            canvas.transform.Find("DemolishMode").gameObject.SetActive(demolishMode);
        }

        // Double checking to see if local player has found the local instance of GameManager if not earlier in Start()
        if (gameManager == null)
        {
            gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gameManager.transform.Find("Canvas").GetComponent<Canvas>().enabled = true;
        }

        // Update lightbolt counter ui element in players canvas
        boltCounterLabel.text = gameManager.GetBoltAmmount().ToString();

        // Input-pressed check for toggling between buildmode and demolish mode
        if (Input.GetButtonDown("BuildMode"))
        {
            // If not about to switch to build mode from demolish mode
            if (buildMode) { demolishMode = false; }

            // Switches build mode
            buildMode = !buildMode;
            // Entering build mode always starts in type selection with a free cursor. Leaving it
            // clears selection, and demolish mode was already cleared above.
            buildSelection = buildMode;
        }

        // Input-pressed check for toggling demol-mode
        if (Input.GetButtonDown("Drop") && buildMode == true)
        {
            // Switches demolition mode
            demolishMode = !demolishMode;
            // "Drop" also releases held items further down, but that only happens outside build
            // mode, because pickups need build mode off. Entering demolish mode ends type
            // selection, and leaving it returns to selection.
            buildSelection = !demolishMode;
        }

        // If in build mode, but not while selecting build-type
        if (buildMode && !buildSelection)
        {
            // Enables decal projectors in Decal-tagged objects while in build mode
            GameObject[] decalArray = GameObject.FindGameObjectsWithTag("Decal");
            // Range decals are shown only while placing, and are hidden during selection and
            // outside build mode.
            for (int i = 0; i < decalArray.Length; i++)
            {
                decalArray[i].GetComponent<DecalProjector>().enabled = true;
            }

            // Updates the cost label color of all blueprints
            foreach (GameObject bp in blueprints)
            {
                if (bp != null)
                {
                    // Checks if player has enough bolts to build, and displays if not enough resources
                    if (System.Convert.ToInt32(bp.transform.Find("Canvas").transform.Find("Cost").transform.Find("CostLabel").GetComponent<TextMeshProUGUI>().text) > gameManager.GetBoltAmmount())
                    {
                        // Red only when the cost is strictly above the bolts. A cost of 50 with 50
                        // bolts stays white, which matches the server's strict less-than check in
                        // BuildObjectServerRpc.
                        bp.transform.Find("Canvas").transform.Find("Cost").transform.Find("CostLabel").GetComponent<TextMeshProUGUI>().color = Color.red;
                    }
                    else
                    {
                        bp.transform.Find("Canvas").transform.Find("Cost").transform.Find("CostLabel").GetComponent<TextMeshProUGUI>().color = Color.white;
                    }
                }
            }
        }
        else
        {
            // Disables decal projectors in Decal-tagged objects while not in build mode
            GameObject[] decalArray = GameObject.FindGameObjectsWithTag("Decal");
            for (int i = 0; i < decalArray.Length; i++)
            {
                decalArray[i].GetComponent<DecalProjector>().enabled = false;
            }
        }

        // Input-pressed check selecting and swtiching between buildables, and toggling build mode. Supports local player input several input scenarios
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Selects machine
            buildType = 0;
            buildIndex = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            // Selects fabricator
            buildType = 0;
            buildIndex = 1;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            // Selects bolt cache
            buildType = 0;
            // Key 5 selects machine slot 2. Keys are tested in the order 1, 2, 5, 3, 4, and only
            // the first one pressed in a frame applies.
            buildIndex = 2;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            // Selects range extender
            buildType = 1;
            buildIndex = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            // Selects range amplifier
            buildType = 1;
            buildIndex = 1;
        }

        // If in build mode, but not while selecting build-type or demol.mode
        if (buildMode && !buildSelection && !demolishMode)
        {
            // Hides all prefab blueprints
            foreach (GameObject bp in blueprints)
            {
                if (bp != null)
                {
                    bp.SetActive(false);
                }
            }
            // Shows the currently selected blueprint
            blueprints[buildType, buildIndex].SetActive(true);
        }
        else
        {
            // ..otherwise, if not in build mode: hide all blueprints
            foreach (GameObject bp in blueprints)
            {
                if (bp != null)
                {
                    bp.SetActive(false);
                }
            }
        }

        // Drawing raycast for debugging purposes
        Debug.DrawRay(cameraRoot.position, cameraRoot.forward*5, Color.red);

        // Local out for this raycast to be used later for everything involving the local player
        RaycastHit hit;

        // If something is detected above raycast
        if (Physics.Raycast(cameraRoot.position, cameraRoot.forward, out hit, 5f))
        {
            // If NOT in buildMode: Allow interaction for pickup objects
            if (!buildMode)
            {
                // Detect if raycast hits a pickupable object, and checks if its not already being held
                if (hit.transform.tag == "Object")
                {
                    // Check if currently interacting item is already held
                    if (!hit.transform.parent.GetComponent<ObjectBehaviour>().IsHeld())
                    {
                        // Enable interaction text
                        interactionText.GetComponent<TextMeshProUGUI>().enabled = true;

                        // If player has pressed interaction and not already held item
                        if (Input.GetButtonDown("Interaction") && !isHoldingItem)
                        {
                            // The tagged collider is a child, and ObjectBehaviour and
                            // FollowTransform sit on its parent, so the parent is what gets held.
                            heldItem = hit.transform.parent;
                            isHoldingItem = true;

                            heldItem.transform.GetComponent<ObjectBehaviour>().SetHeldState(true);

                            // The item follows the camera-root ItemHolder using the offsets the
                            // item itself defines.
                            heldItem.transform.GetComponent<FollowTransform>().SetTargetTransform(itemHolder.transform, heldItem.GetComponent<ObjectBehaviour>().GetPositionOffset(), heldItem.GetComponent<ObjectBehaviour>().GetRotationOffSet());
                        }
                    }
                }
                // Detect if raycast hits a machine
                else if (hit.transform.tag == "Machine")
                {
                    // Update interaction text if machine is not currently processing
                    if (!hit.transform.parent.GetComponent<MachineBehaviour>().IsProcessing())
                    {
                        interactionText.GetComponent<TextMeshProUGUI>().enabled = true;
                    }

                    // If player has pressed interaction and currently holding item
                    if (Input.GetButtonDown("Interaction") && isHoldingItem)
                    {
                        // Interact with it, handles delivery of item
                        hit.transform.parent.GetComponent<MachineBehaviour>().Interact(heldItem.transform, GetComponent<NetworkObject>(), gameManager);
                        Debug.Log(gameManager.OwnerClientId + " | Bolts: " + gameManager.GetBoltAmmount());
                    }
                }
                // Detect if raycast hits a generator
                else if (hit.transform.tag == "Generator")
                {
                    // Enable interaction text
                    interactionText.GetComponent<TextMeshProUGUI>().enabled = true;

                    // If player has pressed interaction
                    if (Input.GetButtonDown("Interaction"))
                    {
                        // Attempt generator activation, handles the actual toggling of the generator and its particle-feedback
                        hit.transform.parent.GetComponent<GeneratorBehaviour>().Interact();
                    }
                }
            }

            // If Drop button is pressed and holding an object
            if (Input.GetButton("Drop") && isHoldingItem)
            {
                // Make a fake raycast higher above the ground and shoot it downwards
                Vector3 up = new Vector3(dropPos.position.x, dropPos.position.y + 10, dropPos.position.z);
                // The ground ray starts 10 units above the drop point and reaches 30 units down,
                // so it finds ground from 10 above to 20 below. The drawn debug ray shows only the
                // first 5 units.
                Debug.DrawRay(up, Vector3.down * 5, Color.red, 1f);
                RaycastHit hitGround;
                // Search for anything on the Ground layer from the raycast hit above
                if (Physics.Raycast(up, Vector3.down, out hitGround, 30f, LayerMask.GetMask("Ground")))
                {
                    // Make raycast up from hit on ground, to exceed any floors
                    Debug.DrawRay(hitGround.point, Vector3.up * 5, Color.green);

                    // Get item and set state to not held
                    heldItem.transform.GetComponent<ObjectBehaviour>().SetHeldState(false);
                    // Set holding item to false
                    isHoldingItem = false;

                    // Set item on the ground above hit ground a bit just incase
                    heldItem.transform.position = hitGround.point + transform.up;
                    // Only the player's yaw is kept, so the dropped item sits upright whatever the
                    // camera pitch was.
                    heldItem.transform.rotation = Quaternion.Euler(new Vector3(0, transform.localEulerAngles.y, 0));

                    // Set item to no longer be tracked by FollowTransform and set it where it was dropped last, on the ground
                    heldItem.transform.GetComponent<FollowTransform>().ResetTargetTransform();
                    heldItem.transform.GetComponent<FollowTransform>().SetTransform();

                    // Reset held item match the local bool
                    heldItem = null;
                }
            }
        }

        // Local out for raycast below if player aims at somewhere in world geometry, to showcase placing blueprint
        RaycastHit hitGeo;

        // If something is detected above raycast
        if (Physics.Raycast(cameraRoot.position, cameraRoot.forward, out hitGeo, 8f))
        {
            // If NOT in demolish mode: Allow placing blueprints
            if (!demolishMode)
            {
                // Skip placement if raycast hits an interactable object
                if (hitGeo.transform.tag == "Object" || hitGeo.transform.tag == "Machine" || hitGeo.transform.tag == "Generator") { }
                else if (Physics.Raycast(cameraRoot.position, cameraRoot.forward, out hit, 8f, LayerMask.GetMask("Ground")))
                {
                    // Check to see if player is in buildmode, and to not be selecting build type
                    if (buildMode == true && buildSelection == false)
                    {
                        // This second check looks at the ground-layer hit, while the check above
                        // looked at the first hit of any layer.
                        if (hit.transform.tag == "Object" || hit.transform.tag == "Machine" || hit.transform.tag == "Generator")
                        {
                            // Do nothing
                        }
                        else
                        {
                            // Show current blueprint
                            blueprints[buildType, buildIndex].gameObject.SetActive(true);
                            // Show the actual prefabs at this position
                            blueprints[buildType, buildIndex].transform.position = hit.point;

                            // If player has pressed interaction or "Fire1"-key (mouse 1), build machine
                            if (Input.GetButtonDown("Interaction") || Input.GetButtonDown("Fire1"))
                            {
                                // Passing false turns build mode off right away on this client,
                                // even if the server then rejects the build for cost. Fire2 passes
                                // true and keeps build mode on for repeated placement.
                                BuildObject(false, buildType, buildIndex, hit.point);
                            }
                            // If player has pressed "Fire2"-key (mouse 2), build machine while retaining build mode
                            else if (Input.GetButtonDown("Fire2"))
                            {
                                BuildObject(true, buildType, buildIndex, hit.point);
                            }
                        }
                    }
                }
            }
            else
            {
                // Demolish raycast
                if (hitGeo.transform.tag == "Machine" || hitGeo.transform.tag == "Generator")
                {
                    // Show destroy ui element
                    canvas.transform.Find("DemolishMode").Find("DemolishText").GetComponent<TextMeshProUGUI>().enabled = true;

                    if (Input.GetButtonDown("Interaction") || Input.GetButtonDown("Fire1"))
                    {
                        // Call to RPC to destroy object
                        if(hitGeo.transform.parent != null && hitGeo.transform.parent.GetComponent<NetworkObject>() != null && hitGeo.transform.parent.tag != "Player")
                        {
                            // Only a parent carrying a NetworkObject and not tagged Player is sent
                            // for despawn, so aiming at a player never removes them.
                            DestroyObject(hitGeo.transform.parent.GetComponent<NetworkObject>());
                        }
                    }
                }
                else
                {
                    // Hide destroy ui element
                    canvas.transform.Find("DemolishMode").Find("DemolishText").GetComponent<TextMeshProUGUI>().enabled = false;
                }
            }
        }
        else
        {
            // If in buildmode, hide current blueprint
            if(buildMode && buildSelection == false)
            {
                // When the 8-unit ray hits nothing, the selected blueprint is hidden instead of
                // staying at its last position.
                blueprints[buildType, buildIndex].gameObject.SetActive(false);
            }
        }
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        // Find game manager here too, as the player spawns before its Start runs
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        // Each client that spawns this player asks the server to broadcast a refresh, and every
        // owner then re-sends its own name and colour, so a late joiner also sees the players that
        // were already there.
        UpdateCharacter();
    }

    /// <summary>
    /// Clears both fields together so that isHoldingItem and heldItem never disagree.
    /// </summary>
    public void ResetHeldItem()
    {
        // Called by gameManager when machine processes an item, resets item and holding state
        heldItem = null;
        isHoldingItem = false;
    }

    /// <summary>
    /// Marks the player as holding the given item. Both fields are set together so they stay in
    /// step.
    /// </summary>
    public void SetHeldItem(Transform heldObject)
    {
        heldItem = heldObject;
        isHoldingItem = true;
    }

    public bool GetIsHoldingItem()
    {
        return isHoldingItem;
    }

    private void UpdateCharacter()
    {
        UpdateCharacterServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    void UpdateCharacterServerRpc()
    {
        UpdateCharacterClientRpc();
    }

    /// <summary>
    /// Runs on every client, but only the owning instance replies, because only the owner read the
    /// name and colour from the local input fields.
    /// </summary>
    [ClientRpc]
    void UpdateCharacterClientRpc()
    {
        // Only the owner knows this player's name and colour
        if (IsOwner) SetPlayerCharacterServerRpc(GetComponent<NetworkObject>(), playerName, playerColor);
    }

    void SetPlayerCharacter(NetworkObject networkObject)
    {
        // Set display name text
        networkObject.transform.Find("DisplayCanvas").Find("PlayerName").GetComponent<TextMeshProUGUI>().text = networkObject.GetComponent<PlayerBehaviour>().GetPlayerName();

        // Set character color
        networkObject.transform.Find("Capsule").Find("Body").GetComponent<MeshRenderer>().material.color = networkObject.GetComponent<PlayerBehaviour>().GetPlayerColor();
    }

    // Server update functionality for updating the built-in functionality about name and color
    [ServerRpc(RequireOwnership = false)]
    void SetPlayerCharacterServerRpc(NetworkObjectReference networkObjectReference, string playerName, Color playerColor)
    {
        // Get player network object from reference
        networkObjectReference.TryGet(out NetworkObject networkObject);

        // Tell the gamemanager in server that player name and color has changed, for load sorting purposes
        gameManager.SetPlayerSortingData(networkObject);

        // Sends the name and colour to every client, including the owner that supplied them.
        SetPlayerCharacterClientRpc(networkObject, playerName, playerColor);
    }

    // Client update functionality forl updating the built-in functionality about name and color
    [ClientRpc]
    void SetPlayerCharacterClientRpc(NetworkObjectReference networkObjectReference, string playerName, Color playerColor)
    {
        // Get player network object from reference
        networkObjectReference.TryGet(out NetworkObject networkObject);

        // The fields must be set before SetPlayerCharacter, because it reads the name and colour
        // back through GetPlayerName and GetPlayerColor on the referenced object's
        // PlayerBehaviour.
        this.playerName = playerName;
        this.playerColor = playerColor;
        SetPlayerCharacter(networkObject);
    }

    /// <summary>
    /// Defaults select machine slot 0. Calling this ends type selection, so placement starts on the
    /// next frame.
    /// </summary>
    public void SetBuildSelection(int buildType=0, int buildIndex=0)
    {
        // Sets build selection for displaying correct blueprint in player canvas
        this.buildType = buildType;
        this.buildIndex = buildIndex;
        
        // Used to define when player is selecting build type
        buildSelection = false;
    }

    public bool GetIsSelectingBuild()
    {
        // Used to define when player is selecting build type
        return buildSelection;
    }

    public string GetPlayerName()
    { 
        return playerName; 
    }

    public Color GetPlayerColor()
    {
        return playerColor;
    }

    /// <summary>
    /// The build request runs on the server, which owns the bolt total and the spawning.
    /// </summary>
    void BuildObject(bool continuousBuild, int buildType, int buildIndex, Vector3 spawnPoint)
    {
        // Build object, implemented as a function to showcase that it is function with build indexing for build showcase
        buildMode = continuousBuild;

        BuildObjectServerRpc(buildType, buildIndex, spawnPoint);
    }

    [ServerRpc(RequireOwnership = false)]
    void BuildObjectServerRpc(int buildType, int buildIndex, Vector3 spawnPoint)
    {
        // Instantiate selected prefab from prefab-collection, using buildType and buildIndex to locate specific prefabs
        GameObject spawnObject = null;

        // Switch between buildType to identify correct index for extraction, allowing prefab to be spawned based upon assigned prefab in prefab collections
        // Also making sure to check current owning player cost of prefab object first, allowing build only if conditions met
        switch (buildType)
        {
            // The server re-checks the cost against the shared bolt total and returns quietly on
            // failure, so nothing is spawned and nothing is deducted. Equal amounts are allowed:
            // 50 bolts and a cost of 50 builds and leaves 0.
            case 0:
                // First check if gameManager has bolts first, to not have player build without any bolts, and to have bolt deduction only happen after checking currency conditions
                if (gameManager.GetBoltAmmount() < gameManager.GetComponent<MachineManager>().GetMachine(buildIndex).machineCost)
                {
                    return;
                }
                spawnObject = Instantiate(gameManager.GetComponent<MachineManager>().GetMachine(buildIndex).machinePrefab, spawnPoint, transform.rotation);
                // Deduct bolts in gamemanager after succeeding in build
                gameManager.AddBolts(-gameManager.GetComponent<MachineManager>().GetMachine(buildIndex).machineCost);
                break;
            case 1:
                // First check if gameManager has bolts first, to not have player build without any bolts, and to have bolt deduction only happen after checking currency conditions
                if (gameManager.GetBoltAmmount() < gameManager.GetComponent<GeneratorManager>().GetGenerator(buildIndex).generatorCost)
                {
                    return;
                }
                spawnObject = Instantiate(gameManager.GetComponent<GeneratorManager>().GetGenerator(buildIndex).generatorPrefab, spawnPoint, transform.rotation);
                // Deduct bolts in gamemanager after succeeding in build
                gameManager.AddBolts(-gameManager.GetComponent<GeneratorManager>().GetGenerator(buildIndex).generatorCost);
                break;
        }

        // A build type other than 0 or 1 leaves this null, so nothing is spawned.
        if (spawnObject == null)
        {
            return;
        }

        // Spawn object on network
        spawnObject.GetComponent<NetworkObject>().Spawn(true);
    }

    void DestroyObject(NetworkObject networkObject)
    {
        DestroyObjectServerRpc(networkObject);
    }

    /// <summary>
    /// Refunds the full build cost, looked up by the object's machine or generator id. An object
    /// with neither component is despawned without a refund.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void DestroyObjectServerRpc(NetworkObjectReference networkObjectReference)
    {
        // Get network object to destroy from reference
        if (!networkObjectReference.TryGet(out NetworkObject networkObject)) { return; }

        // Check if machine or generator before awarding bolts
        if (networkObject.GetComponent<MachineBehaviour>() != null)
        {
            // Add bolt cost back to player inventory
            gameManager.AddBolts(gameManager.GetComponent<MachineManager>().GetMachine(networkObject.GetComponent<MachineBehaviour>().GetMachineId()).machineCost);
        }
        else if (networkObject.GetComponent<GeneratorBehaviour>() != null)
        {
            // Add bolt cost back to player inventory
            gameManager.AddBolts(gameManager.GetComponent<GeneratorManager>().GetGenerator(networkObject.GetComponent<GeneratorBehaviour>().GetGeneratorId()).generatorCost);
        }

        // Destroy object on network
        networkObject.Despawn(true);
    }
}
