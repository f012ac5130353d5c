/*
 * Runs one networked machine that takes the item a player holds and either sells it or refines it,
 * depending on machineId. FixedUpdate finds the GameManager on demand, marks the machine powered
 * while curEnergy reaches the catalogue's energy cost, and refreshes the energy label, no-energy
 * sprite and progress bar. Interact checks power and a free output slot, then calls
 * InteractServerRpc, which broadcasts InteractClientRpc and applies the server-side effect. For
 * refining, the server coroutine despawns the input and later spawns the refined item, while each
 * client coroutine shows a dissolving copy and advances progressBar; both pause while unpowered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.U2D;
using Unity.Netcode;

public class MachineBehaviour : NetworkBehaviour
{
    [SerializeField]
    private int machineId;
    [SerializeField]
    private bool isPowered;
    [SerializeField]
    private float curEnergy;
    /// <summary>
    /// Set while a refine is shown on this instance; IsProcessing reports it.
    /// </summary>
    bool showProgress = false;
    /// <summary>
    /// Refining progress in seconds, used as the slider value; RefineCoroutine sets it every half
    /// second and FixedUpdate adds elapsed time in between.
    /// </summary>
    float progressBar;

    private GameManager gameManager;

    private GameObject objectInstance;
    private void FixedUpdate()
    {
        if (gameManager == null)
        {
            // Needed because the ServerRpc on a dedicated server has no Interact call to supply
            // gameManager.
            gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        }
        // Power is recomputed every physics step, e.g. a cost of 50 with curEnergy 49.5 leaves the
        // machine unpowered and the label reads "49.5/50".
        if (curEnergy >= gameManager.GetComponent<MachineManager>().GetMachine(machineId).machineEnergyCost) isPowered = true;
        else isPowered = false;

        if (transform.Find("Canvas") != null)
        {
            transform.Find("Canvas").transform.Find("CurEnergyLabel").gameObject.SetActive(!isPowered);
            transform.Find("Canvas").transform.Find("CurEnergyLabel").GetComponent<TextMeshProUGUI>().text = curEnergy.ToString() + "/" + gameManager.GetComponent<MachineManager>().GetMachine(machineId).machineEnergyCost.ToString();
        }
        
       

        if (showProgress && isPowered)
        {
            progressBar += Time.fixedDeltaTime;
            transform.Find("Canvas").transform.Find("ProgressBar").GetComponent<Slider>().value = progressBar;
        }


        // The NoEnergy sprite is shown exactly when the machine is unpowered.
        if (transform.Find("Canvas") != null) transform.Find("Canvas").transform.Find("NoEnergy").GetComponent<SpriteRenderer>().enabled = !isPowered;
    }

    public void Interact(Transform heldItem, NetworkObjectReference playerObjectReference, GameManager gameManager)
    {
        // Unpowered machines ignore interaction entirely.
        if (!isPowered) return;
        this.gameManager = gameManager;

        // The item has to be spawned before it is sent to the server as a network reference.
        if (!heldItem.transform.GetComponent<NetworkObject>().IsSpawned) heldItem.transform.GetComponent<NetworkObject>().Spawn(true);
        // A child under OutputPos, such as the dissolving preview from RefineCoroutine, means the
        // slot is busy, so the interaction is refused.
        if(transform.Find("OutputPos") != null && transform.Find("OutputPos").childCount > 0)
        {
            return;
        }
        InteractServerRpc(heldItem.transform.GetComponent<NetworkObject>() ,playerObjectReference);
        
    }

    /// <summary>
    /// RequireOwnership = false lets any client call this, not only the machine's owner.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void InteractServerRpc(NetworkObjectReference heldItemReference, NetworkObjectReference playerObjectReference)
    {

        heldItemReference.TryGet(out NetworkObject heldItem);
        Transform heldItemTransform = heldItem.transform;
        playerObjectReference.TryGet(out NetworkObject playerObject);
        // Clients are notified before the server acts; the item's transform is read first because
        // case 0 despawns it.
        InteractClientRpc(heldItemReference, playerObject);
        
        switch (machineId)
        {
            case 0:
                // Selling pays the item's itemValue in bolts, then removes it from the network.
                gameManager.AddBolts(gameManager.GetComponent<ItemManager>().GetItem(heldItemTransform.GetComponent<ObjectBehaviour>().GetId()).itemValue);
                gameManager.DespawnObject(heldItem);
                break;
            case 1:
               
                
                // Non-refinable items are ignored here and in the client RPC, so the player keeps
                // holding them; unknown machine ids do nothing on either side.
                if(gameManager.GetComponent<ItemManager>().GetItem(heldItemTransform.GetComponent<ObjectBehaviour>().GetId()).isRefinable){
                    if(!heldItemTransform.transform.GetComponent<NetworkObject>().IsSpawned){
                       heldItem.Spawn(true);
                    } 
                    StartCoroutine(ServerRefineCoroutine(gameManager.GetComponent<ItemManager>().GetItem(heldItemTransform.GetComponent<ObjectBehaviour>().GetId()).refiningTime, heldItemTransform.GetComponent<NetworkObject>(), gameManager));
                } 
                
                break;
            default:
                
                break;
        }
    }
    /// <summary>
    /// Runs on every client, including the host, and only drives local visuals and the player's
    /// held state.
    /// </summary>
    [ClientRpc]
    public void InteractClientRpc(NetworkObjectReference heldItemReference, NetworkObjectReference playerObjectReference)
    {
        heldItemReference.TryGet(out NetworkObject heldItem);
        Transform heldItemTransform = heldItem.transform;
        playerObjectReference.TryGet(out NetworkObject playerObject);
       
        switch (machineId)
        {
            case 0:
               
                playerObject.transform.GetComponent<PlayerBehaviour>().ResetHeldItem();
                break;
            case 1:
               
               

                if (gameManager.GetComponent<ItemManager>().GetItem(heldItemTransform.GetComponent<ObjectBehaviour>().GetId()).isRefinable)
                {
                    playerObject.transform.GetComponent<PlayerBehaviour>().ResetHeldItem();
                    // The slider's maximum is the refining time, so progressBar in seconds fills
                    // it exactly.
                    transform.Find("Canvas").transform.Find("ProgressBar").GetComponent<Slider>().maxValue = gameManager.GetComponent<ItemManager>().GetItem(heldItemTransform.GetComponent<ObjectBehaviour>().GetId()).refiningTime;
                    progressBar = 0;
                    transform.Find("Canvas").transform.Find("ProgressBar").GetComponent<Slider>().value = progressBar;
                    showProgress = true;
                    transform.Find("Canvas").transform.Find("ProgressBar").gameObject.SetActive(showProgress);
                    

                    StartCoroutine(RefineCoroutine(gameManager.GetComponent<ItemManager>().GetItem(heldItemTransform.GetComponent<ObjectBehaviour>().GetId()).refiningTime, heldItem, gameManager));
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Server half of refining: reads the refined item id before despawning the input, then waits
    /// out the refining time and spawns the result.
    /// </summary>
    IEnumerator ServerRefineCoroutine(float waitTime, NetworkObjectReference networkObjectReference, GameManager gameManager)
    {
        networkObjectReference.TryGet(out NetworkObject networkObject);
        int refinedId = gameManager.GetComponent<ItemManager>().GetItem(networkObject.GetComponent<ObjectBehaviour>().GetId()).refinedObjectId;
        if (IsServer)
        {
            gameManager.DespawnObject(networkObject);
        }



        // Time runs in half-second steps, so the step count rounds up: refiningTime 3 gives 6
        // steps (3 s), 2.3 gives 5 steps (2.5 s).
        int timeMultiplier = 2;
        for (int i = 0; i < waitTime * timeMultiplier; i++) {
            // Polls every 0.2 s while unpowered, so only powered time counts toward refining.
            while(isPowered == false)
            {
                yield return new WaitForSeconds(.2f);
            }
            yield return new WaitForSeconds(1f / timeMultiplier);
            transform.Find("Canvas").transform.Find("ProgressBar").GetComponent<Slider>().value = progressBar;

        }

        Debug.Log("Refined Object Instantiated");

        // The refined item is placed at OutputPos but not parented to it.
        objectInstance = Instantiate(gameManager.GetComponent<ItemManager>().GetItem(refinedId).itemPrefab, transform.Find("OutputPos").position, transform.Find("OutputPos").rotation);

        // Releases the held state so the first child's box collider is enabled.
        objectInstance.GetComponent<ObjectBehaviour>().SetHeldState(false);
        // Translate uses the object's own axes, so the vector transform.up is applied in the new
        // object's local space.
        objectInstance.transform.Translate(transform.up * 1.15f);

        objectInstance.GetComponent<NetworkObject>().Spawn(true);

    }
    /// <summary>
    /// Client half of refining: shows a dissolving copy of the input item under OutputPos and
    /// advances the progress bar on the same half-second, power-paused schedule as the server.
    /// </summary>
    IEnumerator RefineCoroutine(float waitTime, NetworkObject networkObject, GameManager gameManager)
    {
        

        GameObject objectInstance = Instantiate(gameManager.GetComponent<ItemManager>().GetItem(networkObject.GetComponent<ObjectBehaviour>().GetId()).itemPrefab, transform.Find("OutputPos"));
        objectInstance.AddComponent<Dissolver>();

        int timeMultiplier = 2;
        float progress = 0;

        for (int i = 0; i < waitTime * timeMultiplier; i++)
        {
            while (isPowered == false)
            {
                yield return new WaitForSeconds(.2f);
            }
            yield return new WaitForSeconds(1f / timeMultiplier);
            // Adds 0.5 per step, matching the 1/timeMultiplier wait.
            progress += 1 / (float)timeMultiplier;
            progressBar = progress;
            Debug.Log("Progress: " + progressBar + "/" + transform.Find("Canvas").transform.Find("ProgressBar").GetComponent<Slider>().maxValue);
            transform.Find("Canvas").transform.Find("ProgressBar").GetComponent<Slider>().value = progressBar;

        }


        Destroy(objectInstance);
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // clears OutputPos.
        for (int i = 0; i < transform.Find("OutputPos").childCount; i++)
        {
            Destroy(transform.Find("OutputPos").GetChild(i).gameObject);
        }

        // Hiding the bar also makes IsProcessing return false again.
        showProgress = false;
        transform.Find("Canvas").transform.Find("ProgressBar").gameObject.SetActive(showProgress);

    }

    public int GetMachineId()
    {
        return machineId;    
    }

    public bool IsProcessing()
    {
        return showProgress;
    }
    
    public float GetCurEnergy() { return curEnergy; }


    public void AddEnergy(float energy)
    {
        curEnergy += energy;
    }

    public void SetEnergy(float energy)
    {
        curEnergy = energy;
    }

    /// <summary>
    /// This lasts only until the next FixedUpdate recomputes power from curEnergy.
    /// </summary>
    public void SetPower(bool power)
    {
        isPowered = power;
    } 
}
