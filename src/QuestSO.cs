/*
 * Asset, creatable from the asset menu, that holds an ordered set of quest step prefabs.
 */
using UnityEngine;

[CreateAssetMenu]
public class QuestSO : ScriptableObject
{
    public GameObject[] questStepPrefabs;

    private int questStep;
}
