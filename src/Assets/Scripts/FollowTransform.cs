/*
 * Makes a carried item track a player's item holder every frame, and syncs picking up, dropping
 * and snapping across clients. Each public method calls a server RPC, which rebroadcasts a client
 * RPC that does the work on every client. The player's NetworkObject is sent, not a Transform, and
 * each client finds the holder under it. LateUpdate reads the shared target and offset fields that
 * the RPCs set or clear.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class FollowTransform : NetworkBehaviour
{
    /// <summary>
    /// Transform followed in LateUpdate; null means the item moves freely.
    /// </summary>
    private Transform targetTransform;
    private Vector3 positionOffset;
    private Vector3 rotationOffset;

    public void SetTargetTransform(Transform targetTransform, Vector3 offsetPosition = default, Vector3 offsetRotation = default)
    {
        if (targetTransform != null)
        {
            // Assumes the target's grandparent carries PlayerBehaviour, so the player's previous
            // held item is cleared before the new target is assigned.
            targetTransform.parent.parent.GetComponent<PlayerBehaviour>().ResetHeldItem();
        }

        this.targetTransform = targetTransform;
        this.positionOffset = offsetPosition;
        this.rotationOffset = offsetRotation;

        // Sends the grandparent's NetworkObject because an RPC can carry a NetworkObjectReference
        // but not a Transform.
        SetTargetTransformServerRpc(targetTransform.transform.parent.parent.transform.GetComponent<NetworkObject>());
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetTargetTransformServerRpc(NetworkObjectReference networkObjectReference)
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        // Rebroadcasting makes every client, the caller included, apply the pick-up.
        SetTargetTransformClientRpc(networkObjectReference);
    }

    [ClientRpc]
    private void SetTargetTransformClientRpc(NetworkObjectReference networkObjectReference)
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        networkObjectReference.TryGet(out NetworkObject networkObject);

        Transform targetTransform = networkObject.transform;

        
        targetTransform.transform.GetComponent<PlayerBehaviour>().SetHeldItem(this.transform);
        transform.GetComponent<ObjectBehaviour>().SetHeldState(true);

        // Each client resolves the holder by the child path PlayerCameraRoot/ItemHolder, replacing
        // the target set locally in SetTargetTransform.
        this.targetTransform = targetTransform.transform.Find("PlayerCameraRoot").transform.Find("ItemHolder").transform;
        // These offsets come from ObjectBehaviour and replace any offsets passed to
        // SetTargetTransform.
        positionOffset = transform.GetComponent<ObjectBehaviour>().GetPositionOffset();
        rotationOffset = transform.GetComponent<ObjectBehaviour>().GetRotationOffSet();
    }

    public void ResetTargetTransform()
    {
        ResetTargetTransformServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    private void ResetTargetTransformServerRpc()
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        ResetTargetTransformClientRpc();
    }

    [ClientRpc]
    private void ResetTargetTransformClientRpc()
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        this.targetTransform = null;
        this.positionOffset = new Vector3();
        this.rotationOffset = new Vector3();

        // Casts up to 5 units down; the inverted mask ignores the Objects layer so the item lands
        // on the ground, not on other items. With no hit, the item stays in place and remains
        // marked as held.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 5f, ~LayerMask.GetMask("Objects")))
        {
            transform.GetComponent<ObjectBehaviour>().SetHeldState(false);

            transform.position = hit.point;
            // Keeps only yaw so the item rests upright; for example, angles (30, 90, 10) become
            // (0, 90, 0).
            transform.rotation = Quaternion.Euler(new Vector3(0, transform.localEulerAngles.y, 0));
        }

    }

    public void SetTransform()
    {
        // Sends this object's own NetworkObject, so each client copies that object's position and
        // rotation onto this transform.
        SetTransformServerRpc(transform.GetComponent<NetworkObject>());
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetTransformServerRpc(NetworkObjectReference networkObjectReference)
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        SetTransformClientRpc(networkObjectReference);
    }

    [ClientRpc]
    private void SetTransformClientRpc(NetworkObjectReference networkObjectReference)
    {
        if (NetworkManager == null) { return; }
        if (!NetworkManager.IsListening) { return; }

        networkObjectReference.TryGet(out NetworkObject networkObject);

        Transform targetTransform = networkObject.transform;

        transform.position = targetTransform.position;
        transform.rotation = targetTransform.rotation;
    }

    /// <summary>
    /// Running after Update lets the item follow the holder's position for the current frame.
    /// Multiplying the offset on the right applies it in the holder's local frame.
    /// </summary>
    private void LateUpdate()
    {
        if (targetTransform == null) { return; }
        transform.position = targetTransform.position + positionOffset;
        transform.rotation = targetTransform.rotation * Quaternion.Euler(rotationOffset);

        // Stops following once the player reports it holds no item.
        if (!targetTransform.parent.parent.GetComponent<PlayerBehaviour>().GetIsHoldingItem())
        {
            targetTransform = null;
        }
    }
}
