/*
 * Drains the health of nearby defusable objects until none is left, then has itself despawned.
 * Start halves the range, collects the targets once in Initialize and sizes the radius decal. Each
 * Update counts the targets still alive, spins a ring model while any remain or despawns through
 * the GameManager once none do, and subtracts each target's own defusing speed from its health.
 * Targets are fixed at Start, so objects arriving later are never drained.
 */
using UnityEngine;

using Unity.Netcode;
using UnityEngine.Rendering.Universal;

public class DeactivatorBehaviour : MonoBehaviour
{
    [SerializeField]private float rotationSpeed = 1;
    [SerializeField]private float range = 5;
    [SerializeField]private bool initialized;
    private DecalProjector radiusProjector;
    private GameObject[] defusablesInRange;

    void Start(){
        // The Inspector value acts as a diameter: a range of 5 gives a 2.5 radius for the distance
        // checks, and the decal below is sized back to 5 across.
        range *= 0.5f;
        Initialize();

        radiusProjector = GetComponentInChildren<DecalProjector>();
        radiusProjector.size = new Vector3(range * 2, range * 2, 1);
    }

    void Update(){
        // Stays idle when Initialize found no live target in range.
        if(!initialized) return;

        int remainDefusables = 0;
        foreach (GameObject defusable in defusablesInRange){
            // A tagged object may be a child rather than the defusable itself, so the parent's
            // DefusableBehaviour is used instead.
            if(defusable.GetComponent<DefusableBehaviour>() != null){
                if(defusable.GetComponent<DefusableBehaviour>().GetHealth() > 0){
                     remainDefusables++;
                }
            }else{
                if (defusable.GetComponentInParent<DefusableBehaviour>().GetHealth() > 0){
                    remainDefusables++;
                }
            }
        }

        if (remainDefusables > 0)
        {
            // Spin is scaled by ten, so rotationSpeed 1 turns the ring about 10 degrees per
            // second.
            transform.Find("model").Find("planet-ring").Rotate(0, rotationSpeed * Time.deltaTime * 10 , 0);
        }
        else if (remainDefusables <= 0)
        {
            GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().DespawnObject(GetComponent<NetworkObject>());
        }

        
        foreach (GameObject defusable in defusablesInRange){
            if(defusable.GetComponent<DefusableBehaviour>() != null){
                // Health keeps dropping past zero; with the defaults of health 60 and speed 4 a
                // target reaches zero after 15 seconds.
                defusable.GetComponent<DefusableBehaviour>().AddHealth(-defusable.GetComponent<DefusableBehaviour>().GetDefusingSpeed() * Time.deltaTime);
            }else{
                defusable.GetComponentInParent<DefusableBehaviour>().AddHealth(-defusable.GetComponentInParent<DefusableBehaviour>().GetDefusingSpeed() * Time.deltaTime);
            }
        }
    }

    private void Initialize(){
        GameObject[] defusables = GameObject.FindGameObjectsWithTag("Defusable");
        
        if(defusables.Length > 0){
            int defusablesNumber = 0;
            foreach (GameObject defusable in defusables){
                if(defusable.GetComponent<DefusableBehaviour>() != null){
                    if(Vector3.Distance(transform.position, defusable.transform.position) < range && defusable.GetComponent<DefusableBehaviour>().GetHealth() > 0){
                        defusablesNumber++;
                    }
                }else{
                    if(Vector3.Distance(transform.position, defusable.transform.position) < range && defusable.GetComponentInParent<DefusableBehaviour>().GetHealth() > 0){
                        defusablesNumber++;
                    }
                }
            }
            // Two passes: the first counts matches so the array is sized exactly, and the second
            // fills it using the same range and health test.
            defusablesInRange = new GameObject[defusablesNumber]; 

            defusablesNumber = 0;
            foreach (GameObject defusable in defusables){
                if(Vector3.Distance(transform.position, defusable.transform.position) < range && (defusable.GetComponent<DefusableBehaviour>() != null ? defusable.GetComponent<DefusableBehaviour>() : defusable.GetComponentInParent<DefusableBehaviour>()).GetHealth() > 0){
                    defusablesInRange[defusablesNumber] = defusable;
                    defusablesNumber++;
                }
            }

            if(defusablesInRange.Length > 0) initialized = true;
        }
    }

}
