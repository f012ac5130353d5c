using UnityEngine;

public class ItemManager : MonoBehaviour
{
    [SerializeField] private ItemClass[] itemClass;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// itemId is used as an array index and must lie within itemClass.
    /// </summary>
    public ItemClass GetItem(int itemId)
    {
        return itemClass[itemId];
    }
}
