/*
 * Holds shared game state: a bolt count that only the server writes, build slot unlock flags and a
 * list of players. Any client can add bolts or despawn an object, because those requests go
 * through server RPCs with RequireOwnership set to false. Slot flags and the player list change
 * only on the local instance.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class GameManager : NetworkBehaviour
{
    [SerializeField] private Material dissolveMaterial;
    [SerializeField] private Slots[] buildSlots;

    [SerializeField] private List<NetworkObject> players = new List<NetworkObject>();

    /// <summary>
    /// All clients can read this value, but only the server can write it; clients receive changes
    /// through replication.
    /// </summary>
    NetworkVariable<int> networkBolts = new(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public int GetBoltAmmount()
    {
        return networkBolts.Value;
    }

    public Material GetDissolveMaterial()
    {
        return dissolveMaterial;
    }

    public void AddBolts(int quantity)
    {
        AddBoltsServerRpc(quantity);
    }

    [ServerRpc(RequireOwnership = false)]
    private void AddBoltsServerRpc(int boltQuantity)
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        // A negative quantity subtracts; for example, 10 bolts plus 5 gives 15, and then plus -3
        // gives 12.
        networkBolts.Value += boltQuantity;

        AddBoltsClientRpc(networkBolts.Value);
    }

    [ClientRpc]
    private void AddBoltsClientRpc(int boltQuantity)
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }
    }

    public void DespawnObject(NetworkObject networkObject)
    {
        DespawnObjectServerRpc(networkObject);
    }

    [ServerRpc(RequireOwnership = false)]
    public void DespawnObjectServerRpc(NetworkObjectReference networkObjectReference)
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        networkObjectReference.TryGet(out NetworkObject networkObject);
        // Despawning on the server removes the object on all clients.
        networkObject.Despawn();
    }

    public void SetPlayerSortingData(NetworkObject player)
    {
        // Keep each player once, in client id order
        if (players.Contains(player)) { return; }
        players.Add(player);
        // The list is re-sorted after each add; for example, ids [2, 0] plus 1 become [0, 1, 2].
        players.Sort((a, b) => a.OwnerClientId.CompareTo(b.OwnerClientId));
    }

    public bool GetSlotUnlocked(int slotindex)
    {
        // slotindex must fall within buildSlots, or the array access throws
        // IndexOutOfRangeException.
        return buildSlots[slotindex].unlocked;
    }

    public void UnlockSlot(int unlockedSlot)
    {
        // Sets the flag only on this instance; nothing in this class replicates it.
        buildSlots[unlockedSlot].unlocked = true;
    }
}
