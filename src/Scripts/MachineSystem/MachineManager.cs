using UnityEngine;

public class MachineManager : MonoBehaviour
{

    [SerializeField]
    private MachineClass[] machineClass;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// machineId indexes the array directly. An out-of-range id throws IndexOutOfRangeException.
    /// </summary>
    public MachineClass GetMachine(int machineId)
    {
        return machineClass[machineId];
    }


}
