/*
 * Moves a networked player and lets its owner drive a synced number and a server-spawned object.
 * Only the owning client reads input: WASD moves the player, T sets a new random number and asks
 * the server to spawn a prefab, and Y destroys the object this instance recorded. Each peer logs
 * the number when it changes, and only the owner enables its child camera and audio listener.
 */
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerNetwork : NetworkBehaviour
{
    /// <summary>
    /// Owner write permission lets the owning client set Value directly in Update, while every peer
    /// can read it, starting from 1.
    /// </summary>
    private NetworkVariable<int> randomNumber = new NetworkVariable<int>(1,
        NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Owner);
    [SerializeField] private Transform spawnedObjectPrefab;
    private Transform spawnedObjectTransform;

    public override void OnNetworkSpawn()
    {
        randomNumber.OnValueChanged += (int previousValue, int newValue) =>
        {
            Debug.Log(OwnerClientId + " | Random Number: " + randomNumber.Value);
        };

        // Enabling these only for the owner keeps one active camera and listener per client; a
        // player with no such child component throws here.
        if(IsOwner)
        {
            transform.GetComponentInChildren<AudioListener>().enabled = true;
            transform.GetComponentInChildren<Camera>().enabled = true;
        }
    }

    void Update()
    {
        if (!IsOwner) return;

        if (Input.GetKeyDown(KeyCode.T))
        {
            randomNumber.Value = Random.Range(0, 100);
            SpawnObjectServerRpc();
        }

        Vector3 moveDir = new Vector3(0, 0, 0);

        // Later checks win, so W with S gives z = -1, and diagonals are not normalised: W with D
        // gives length about 1.41, so about 4.24 units per second.
        if (Input.GetKey(KeyCode.W)) moveDir.z = +1f;

        if (Input.GetKey(KeyCode.S)) moveDir.z = -1f;

        if (Input.GetKey(KeyCode.A)) moveDir.x = -1f;

        if (Input.GetKey(KeyCode.D)) moveDir.x = +1f;

        float moveSpeed = 3f;

        // Multiplying by deltaTime keeps the speed at 3 units per second whatever the frame rate.
        transform.position += moveDir * moveSpeed * Time.deltaTime;

        // Only an object whose Transform this instance stored in SpawnObjectServerRpc can be
        // destroyed here.
        if (Input.GetKeyDown(KeyCode.Y) && spawnedObjectTransform != null)
        {
            Destroy(spawnedObjectTransform.gameObject);
        }
    }

    // Only the server may spawn network objects
    [ServerRpc]
    private void SpawnObjectServerRpc()
    {
        spawnedObjectTransform = Instantiate(spawnedObjectPrefab);
        // Spawn(true) replicates the object to clients and marks it to be destroyed with its
        // scene.
        spawnedObjectTransform.GetComponent<NetworkObject>().Spawn(true);
    }
}
