/*
 * Serializable item record with its value, refining data and prefab, edited in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ItemClass
{
    public string itemName;
    public int itemId;
    public int itemValue;

    //Refining?
    public bool isRefinable;
    public int refinedObjectId;
    public float refiningTime;

    public GameObject itemPrefab;
}
