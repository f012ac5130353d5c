/*
 * Holds a defusable target's health, shows it on a slider, and switches the target off once health
 * reaches zero. Other scripts lower health through AddHealth, and Update mirrors it to the bar and
 * calls Deactivate a single time, guarded by isDeactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DefusableBehaviour : MonoBehaviour
{
    [SerializeField] private float health = 60;
    [SerializeField] private float defusingSpeed = 4;
    [SerializeField] private bool isDeactivated = false;
    [SerializeField] private GameObject[] activeEffects;
    [SerializeField] private TextMeshProUGUI statusLabel;
    [SerializeField] private int unlockBuild;
    [SerializeField] private GameObject[] completionPrefabs;
    [SerializeField] private Slider progressBar;

    void Start(){
        if(progressBar == null) progressBar = GetComponentInChildren<Slider>();
        // The starting health becomes the bar's maximum, so a full bar means the target is
        // untouched.
        progressBar.maxValue = health;
        progressBar.value = health;
    }
    // Update is called once per frame
    void Update()
    {
        progressBar.value = health;
        if (health <= 0 && !isDeactivated){
            Deactivate();
        }
    }

    private void Deactivate(){
        if(statusLabel != null){
            statusLabel.text = "OFF";
            statusLabel.color = Color.red;
        }

        if(completionPrefabs != null){
            foreach (GameObject completionPrefab in completionPrefabs){
                // Spawned without a position or parent, so each copy uses its prefab's own stored
                // transform.
                Instantiate(completionPrefab);
            }
        }

        // Unlocks the build slot numbered unlockBuild, which the build menu later reads back from
        // the GameManager by slot index.
        GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().UnlockSlot(unlockBuild);

        ObjectRotator[] rotators = GetComponentsInChildren<ObjectRotator>();
        if(rotators.Length > 0){
            foreach (ObjectRotator rotator in rotators){
                rotator.SetState(false);
            }
        }

        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        if(particleSystems.Length > 0){
            foreach (ParticleSystem ps in particleSystems){
                var main = ps.main;
                // Turning off looping lets running particles finish their current cycle instead of
                // cutting off.
                main.loop = false;
            }
        }

        foreach (GameObject obj in activeEffects){
            if(obj.GetComponent<ParticleSystem>() != null){
                obj.GetComponent<ParticleSystem>().Stop();
            }else{
                obj.SetActive(false);
            }
        }

        // Set last so Update never runs the shutdown again.
        isDeactivated = true;
    }

    public float GetHealth(){
        return health;
    }

    /// <summary>
    /// Adds a signed amount without clamping; callers pass negative values to drain, so health can
    /// fall below zero.
    /// </summary>
    public void AddHealth(float health){
        this.health += health;
    }

    public bool IsDeactivated(){
        return isDeactivated;
    }

    public float GetDefusingSpeed(){
        return defusingSpeed;
    }
}
