/*
 * Serializable generator entry that GeneratorBehaviour looks up by index to get its range and
 * maximum output.
 */
using UnityEngine;

[System.Serializable]
public class GeneratorClass
{
    public string generatorName;
    public int generatorId;
    public int generatorCost;
    public float generatorCurrentOutput;
    public float generatorMaxOutput;

    public float generatorRange;
    public GameObject generatorPrefab;
    public string generatorDescription;
}
