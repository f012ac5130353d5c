using UnityEngine;

public class GeneratorManager : MonoBehaviour
{
    [SerializeField] private GeneratorClass[] generatorClass;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// generatorId is used as an array index and must lie within generatorClass.
    /// </summary>
    public GeneratorClass GetGenerator(int generatorId)
    {
        return generatorClass[generatorId];
    }
}
