/*
 * Spawns a group of network items at fixed points and, once all of them are gone, fades its
 * pollution effect and despawns itself. On the first host Update the server creates one item per
 * slot and sends the pollution settings to clients, which configure the particle cloud, volume,
 * collider and decal. Later Updates check whether every spawned item has been destroyed; if so the
 * cloud stops looping, dust plays, the object sinks, and emission and volume weight fall until the
 * timer runs out.
 */
using UnityEngine;

using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Unity.Netcode;

public class ClusterBehaviour : NetworkBehaviour
{
    [SerializeField]private float dissapearingSpeed = 0.5f;
    [SerializeField]private float dissapearingTime = 5;
    [SerializeField]private float pollutionRange = 20;
    [SerializeField]private float pollutionDensity = 1;
    [SerializeField]private int initialInstances = -1;
    [SerializeField]private Transform[] spawnPoints;
    [SerializeField] private int objectId;
    [SerializeField] private bool isPollutable;
    private Volume postProcessingVolume;
    private ParticleSystem pollutionCloudPS;
    private BoxCollider pollutionCollider;

    private GameObject[] instantiatedObjects;
    private GameObject objectPrefab;

    private bool cleaned = false;
    private bool initiated = false;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only where the instance is both server and client, that is on the host.
        if(!IsServer || !IsClient) return;
        if(!initiated) InitiateCluster();
        if(CheckCleaningState()){
            var main = pollutionCloudPS.main;
            if(main.loop){
                main.loop = false;
           }
            if(!transform.Find("CrumblingDustParticle").GetComponent<ParticleSystem>().isPlaying){
                transform.Find("CrumblingDustParticle").GetComponent<ParticleSystem>().Play();
            }
            transform.Translate(-transform.up * Time.deltaTime * dissapearingSpeed);
            dissapearingTime -= Time.deltaTime;
            // Dividing by the shrinking remaining time makes density and volume weight fall faster
            // near the end; starting from 5 s, a 0.1 s frame leaves 4.9 and takes about 0.05 off
            // density.
            pollutionDensity -= Time.deltaTime/dissapearingTime * 2.5f;
            postProcessingVolume.weight -= Time.deltaTime/dissapearingTime/2;
            var emission = pollutionCloudPS.emission;
            // Emission is range times density, so 20 * 1 gives 20 particles per second at the
            // start.
            emission.rateOverTime = pollutionRange * pollutionDensity;
            if(dissapearingTime < 0){
                GetComponent<NetworkObject>().Despawn(true);
            }
        }

    }

    /// <summary>
    /// Destroyed items compare equal to null in Unity, so this turns true once every spawned item
    /// is gone; an empty array counts as cleaned at once.
    /// </summary>
    private bool CheckCleaningState(){
        cleaned = true;
        for (int i = 0; i < instantiatedObjects.Length; i++) {
            if(instantiatedObjects[i] != null){
                cleaned = false;
            }
        }
        return cleaned;
    }

    private void InitiateCluster(){
        if(IsServer){
            // -1 means one item per spawn point; any other count still indexes spawnPoints by
            // slot, so it must not exceed their number.
            if(initialInstances == -1){
                instantiatedObjects = new GameObject[spawnPoints.Length];
            }else{
                instantiatedObjects = new GameObject[initialInstances];
            }
            objectPrefab = GameObject.FindGameObjectWithTag("GameManager").GetComponent<ItemManager>().GetItem(objectId).itemPrefab;
        }

        if(IsServer){
            InitializeClientRpc(isPollutable, pollutionRange, pollutionDensity);
        }

        if(IsServer){
            for (int i = 0; i < instantiatedObjects.Length; i++)
            {
                // Each item is parented to its spawn point before being spawned on the network.
                instantiatedObjects[i] = Instantiate(objectPrefab, spawnPoints[i]);
                instantiatedObjects[i].GetComponent<NetworkObject>().Spawn();
            }
        }
        initiated = true;
    }

    [ClientRpc]
    public void InitializeClientRpc(bool isPollutable, float pollutionRange, float pollutionDensity){
        pollutionCloudPS = transform.Find("PollutionCloudParticle").GetComponent<ParticleSystem>();
        postProcessingVolume = this.transform.GetComponent<Volume>();
        pollutionCollider = this.transform.GetComponent<BoxCollider>();

        var emission = pollutionCloudPS.emission;
        emission.rateOverTime = pollutionRange * pollutionDensity;

        var shape = pollutionCloudPS.shape;
        // The cloud radius is half the range, while the collider cube is a quarter and the decal
        // spans the full range.
        shape.radius = pollutionRange/2;

        if(isPollutable){
            pollutionCollider.enabled = true;
            pollutionCollider.size = new Vector3(pollutionRange/4,pollutionRange/4,pollutionRange/4);
            transform.GetComponentInChildren<DecalProjector>().enabled = true;
            transform.GetComponentInChildren<DecalProjector>().size = new Vector3(pollutionRange,pollutionRange,1);
            pollutionCloudPS.Play();
        }
    }



    void OnTriggerEnter(Collider other){
        if (other.transform.parent != null && other.transform.parent.tag == "Player")
        {
            // Narrows the player's camera view while inside the pollution trigger; leaving it
            // restores 60.
            other.transform.parent.GetComponentInChildren<Camera>().fieldOfView = 50;
        }
    }

    void OnTriggerExit(Collider other){
        if(other.transform.parent != null && other.transform.parent.tag == "Player"){
            other.transform.parent.GetComponentInChildren<Camera>().fieldOfView = 60;
        }
    }
}
