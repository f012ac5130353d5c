/*
 * Server-side timed spawner that keeps up to spawnLimit items alive in an area. FixedUpdate runs a
 * countdown that pauses while every slot is full. At zero it resets the timer, picks a
 * spawnObjectStruct entry by weighted random on priority, and SpawnObject drops the item onto
 * Ground below a random offset. Destroyed items read as null and free their slot.
 */
using UnityEngine;
using Unity.Netcode;

/// <summary>
/// Spawn table entry: objectId picks an ItemManager item, priority is its weight, and objectName is
/// overwritten with the item's name in Start.
/// </summary>
[System.Serializable]
public class SpawnObjectStruct
{
    public string objectName;
    public int objectId;
    public int priority;
}

public class SpawnerBehaviour : NetworkBehaviour
{
    [SerializeField]
    private int spawnLimit = 5;

    [SerializeField]
    private SpawnObjectStruct[] spawnObjectStruct;

    [SerializeField]
    private float spawnTime = 5.0f;

    [SerializeField]
    private Vector3 minSpawnPosition;

    [SerializeField]
    private Vector3 maxSpawnPosition;

    [SerializeField]
    private bool spawnable = true;

    [SerializeField]
    private float curSpawnTime;

    

    private GameManager gameManager;
    private GameObject[] spawnedObjects;

    // Start is called before the first frame update
    void Start()
    {
        spawnedObjects = new GameObject[spawnLimit];
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        //transform the object id to string
        foreach (var obj in spawnObjectStruct) {
            obj.objectName = gameManager.GetComponent<ItemManager>().GetItem(obj.objectId).itemName;
        }
        curSpawnTime = spawnTime;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (!IsServer) return;

        //Check if object is spawnable
        if (spawnable && curSpawnTime > 0.0f)
        {
            //If spawned item is 0
            if (GetArrayLength(spawnedObjects) == 0)
            {
                curSpawnTime -= Time.fixedDeltaTime;
                return;
            }
            //If spawned item is not at max
            else if (GetArrayLength(spawnedObjects) < spawnLimit && GetArrayLength(spawnedObjects) > 0)
            {
                // Together these two branches let the countdown run in fixed steps whenever the
                // live count is below spawnLimit.
                curSpawnTime -= Time.fixedDeltaTime;
                return;
            }
            else
            {
                // At spawnLimit the countdown pauses until a spawned object is destroyed.
                return;
            }
        }
        else
        {
            // The timer is reset before the spawn, so a raycast miss still waits a full spawnTime.
            if (curSpawnTime <= 0.0f)
            {
                //Spawning object
                curSpawnTime = spawnTime;

                //Calculate sum of the priority 
                var totalPriority = 0;
                foreach (SpawnObjectStruct obj in spawnObjectStruct)
                {
                    totalPriority += obj.priority;
                }
                
                // Integer Range excludes the max, so with priorities 3, 5 and 2 the total is 10
                // and randomNumber falls between 0 and 9.
                int randomNumber = UnityEngine.Random.Range(0, totalPriority);
                Debug.Log("Random number = " + randomNumber);

                //Substract the priority sum with random number until we find the items that won't generate negative number
                int objectToSpawn = 0;
                int index = -1;
                int count = 0;
                bool itemFound = false;

                foreach (SpawnObjectStruct obj in spawnObjectStruct)
                {
                    index++;
                    // An entry is skipped while its running total count + priority is at most
                    // randomNumber. With randomNumber 4, entry 0 gives 3 - 4 + 0 = -1, so it is
                    // skipped and count becomes 3; entry 1 gives 5 - 4 + 3 = 4, so it is chosen.
                    // If all priorities are 0, objectToSpawn stays 0.
                    if (obj.priority - randomNumber + count <= 0)  //If the substracted number is negative
                    {
                        count += obj.priority;
                        continue;
                    }
                    else if (!itemFound)
                    {
                        count += obj.priority;
                        itemFound = true;
                        objectToSpawn = index;
                    }
                }

                SpawnObject(objectToSpawn);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, 6f);
    }

    void SpawnObject(int objectId)
    {   
        // Random x and z offsets within the min and max bounds, starting 50 units above the
        // spawner.
        Vector3 spawnPosition = new Vector3(transform.position.x + UnityEngine.Random.Range(minSpawnPosition.x, maxSpawnPosition.x), transform.position.y + 50f, transform.position.z + UnityEngine.Random.Range(minSpawnPosition.z, maxSpawnPosition.z));
        Vector3 targetPosition = new Vector3(0.0f, 0.0f, 0.0f);

        Debug.DrawRay(spawnPosition, Vector3.down * 5f, Color.red, 1f);
        // Only a Ground layer hit within 100 units below counts, and with no hit nothing spawns.
        if (Physics.Raycast(spawnPosition, Vector3.down, out RaycastHit hit, 100f, LayerMask.GetMask("Ground")))
        {
            targetPosition = new Vector3(hit.point.x, hit.point.y, hit.point.z);
            // The item is placed at the hit point with the spawner's rotation, then spawned on the
            // network with destroyWithScene set.
            GameObject gameObjectInstance = Instantiate(gameManager.GetComponent<ItemManager>().GetItem(spawnObjectStruct[objectId].objectId).itemPrefab, targetPosition, transform.rotation);
            gameObjectInstance.GetComponent<NetworkObject>().Spawn(true);
            InsertObject(gameObjectInstance);
        }
    }

    /// <summary>
    /// Stores the instance in the first null slot, and with no free slot it is not tracked.
    /// </summary>
    void InsertObject(GameObject objectInstance) {
        var index = 0;
        foreach (var obj in spawnedObjects) {
            if (obj == null) {
                spawnedObjects[index] = objectInstance;
                return;
            }
            index++;
        }
    }

    /// <summary>
    /// Counts live entries, since destroyed objects compare equal to null through Unity's equality
    /// operator.
    /// </summary>
    private int GetArrayLength(GameObject[] objects)
    {
        var count = 0;
        foreach (var obj in objects)
        {
            if (obj != null) count++;
        }
        return count;
    }
}
