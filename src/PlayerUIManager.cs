/*
 * Keeps a bolt count in a NetworkVariable and mirrors it into a local int that GetBoltAmmount
 * returns. Any client calls AddBolts, the server RPC adds to the variable, and its change reaches
 * each peer, where OnValueChanged refreshes curBolts. The client RPCs only check that networking
 * is still running.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerUIManager : NetworkBehaviour
{
    [SerializeField]
    private NetworkVariable<int> bolts = new NetworkVariable<int>(0);
    private int curBolts;

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        // A joining client gets the synced value without a change
        curBolts = bolts.Value;
        bolts.OnValueChanged += (int previous, int current) =>
        {
            curBolts = bolts.Value;
        };


    }

    public int GetBoltAmmount()
    {
        return curBolts;
    }
    [ServerRpc(RequireOwnership = false)] private void UpdateBoltAmmountServerRpc() 
    { 
    // Skips the call if the NetworkManager is gone or no longer listening.
    if (NetworkManager == null || !NetworkManager.IsListening) return;
    UpdateBoltAmmountClientRpc(bolts.Value); 
    }
    [ClientRpc] private void UpdateBoltAmmountClientRpc(int value) 
    { 
        if (NetworkManager == null || !NetworkManager.IsListening) return;
    }

    public void AddBolts(int quantity) 
    { 
        AddBoltsServerRpc(quantity); 
    }


    /// <summary>
    /// RequireOwnership = false lets any client add bolts, not only the owner: a count of 5 with
    /// quantity 3 becomes 8 on every peer.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void AddBoltsServerRpc(int _boltQuantity)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        bolts.Value += _boltQuantity;
        AddBoltsClientRpc(bolts.Value);
    }

    [ClientRpc]
    private void AddBoltsClientRpc(int boltQuantity)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

    }





}
