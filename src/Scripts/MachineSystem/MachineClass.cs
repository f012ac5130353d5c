/*
 * Serializable record of one machine type; MachineBehaviour treats machineEnergyCost as the energy
 * needed for power.
 */
using UnityEngine;

[System.Serializable]
public class MachineClass
{
    public string machineName;
    public int machineId;
    public int machineCost;
    public int machineEnergyCost;
    public GameObject machinePrefab;
    public string machineDescription;
}
