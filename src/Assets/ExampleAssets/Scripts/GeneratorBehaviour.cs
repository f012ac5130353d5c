/*
 * A networked generator that, when switched on, gathers the machines tagged "Machine" within its
 * range and shares its maximum output among them, switching off again to take that energy back.
 * Interact, or the turnOn inspector flag, calls a ServerRpc that relays to a ClientRpc, so every
 * client runs the same allocation on its own machines. Range and max output come from the
 * GeneratorManager entry at generatorId. connectedMachines and machineOutputs are filled on
 * switch-on and read on switch-off, so a reset relies on an earlier update.
 */
using UnityEngine;
using Unity.Netcode;

public class GeneratorBehaviour : NetworkBehaviour
{
    /// <summary>
    /// Index into GeneratorManager's generator table; range and max output are read from that
    /// entry, not stored here.
    /// </summary>
    [SerializeField] private int generatorId;
    /// <summary>
    /// Running total of energy handed out in the current allocation; zeroed before each pass.
    /// </summary>
    [SerializeField] private float currentOutput;
    /// <summary>
    /// Parallel to connectedMachines: the energy given to the machine at the same index, so a reset
    /// can subtract that amount.
    /// </summary>
    private float[] machineOutputs;
    /// <summary>
    /// Inspector toggle; Update acts on it once and then clears it.
    /// </summary>
    [SerializeField] private bool turnOn;
    /// <summary>
    /// Set by the last ClientRpc received; Interact reads it to choose between switching on and
    /// off.
    /// </summary>
    [SerializeField] private bool isOn;
    private GameManager gameManager;

    private GameObject[] connectedMachines;
    private GameObject[] poweredMachines;

    // Start is called before the first frame update
    void Start()
    {
        if (gameManager == null)
        {
            gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        }

        //Set Ground Light range to GeneratorRange
        float gRange = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(generatorId).generatorRange;
        // The decal is sized to the diameter, so a range of 5 gives a 10 by 10 footprint.
        transform.Find("DecalProjector").GetComponent<UnityEngine.Rendering.Universal.DecalProjector>().size = new Vector3(gRange*2, gRange*2, 1);

    }

    // Update is called once per frame
    void Update()
    {
        if (gameManager == null)
        {
            gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        }

        if (turnOn)
        {
            UpdateConnections();
            turnOn = false;
        }
    }

    public void Interact()
    {
        // Acts as a toggle: the same interaction switches the generator on or off depending on its
        // current state.
        if (!isOn)
            UpdateConnections();
        else
            ResetConnections();
    }

    public int GetGeneratorId()
    {
        return generatorId;
    }

    //-----------------Networking

    public void UpdateConnections()
    {
        UpdateConnectionsServerRpc();
    }

    /// <summary>
    /// RequireOwnership = false lets any client trigger the switch; the server only relays it to
    /// all clients.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void UpdateConnectionsServerRpc()
    {
        UpdateConnectionsClientRpc();
    }

    [ClientRpc]
    public void UpdateConnectionsClientRpc()
    {
        isOn = true;

        // Each indicator is looked up by name and set only if it exists.
        if (transform.Find("Canvas").transform.Find("NoEnergy") != null)
            transform.Find("Canvas").transform.Find("NoEnergy").GetComponent<SpriteRenderer>().enabled = !isOn;
        if (transform.Find("Canvas").transform.Find("HasEnergy") != null)
            transform.Find("Canvas").transform.Find("HasEnergy").GetComponent<SpriteRenderer>().enabled = isOn;
        
        
        currentOutput = 0;

        // The tagged objects are children; the MachineBehaviour is read from each one's parent.
        GameObject[] machines = GameObject.FindGameObjectsWithTag("Machine");

        // The first pass only counts in-range machines to size both arrays; the second pass fills
        // them in the same order.
        int count = 0;
        //filtering the nearby machines to connect
        foreach (GameObject m in machines)
        {
            float gRange = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(generatorId).generatorRange;
            MachineBehaviour machine = m.transform.parent.GetComponent<MachineBehaviour>();
            if (Vector3.Distance(transform.position, machine.transform.position) <= gRange)
            {
                count++;
            }
        }
        connectedMachines = new GameObject[count];
        machineOutputs = new float[count];

        //Just connecting the machines
        int countTwo = 0;
        foreach (GameObject m in machines)
        {
            float gRange = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(generatorId).generatorRange;
            MachineBehaviour machine = m.transform.parent.GetComponent<MachineBehaviour>();
            if (Vector3.Distance(transform.position, machine.transform.position) <= gRange)
            {
                // Every connected machine starts unpowered; only those fully supplied below are
                // set powered again.
                machine.SetPower(false);
                Debug.Log(connectedMachines.Length + " | " + machine.transform.name);
                connectedMachines[countTwo] = machine.transform.gameObject;
                countTwo++;
            }
        }

        // Counts how many machines fit in full under max output, to size poweredMachines; the next
        // loop repeats the same test while handing out energy.
        count = 0;
        //filtering to see how many can be powered
        foreach (GameObject m in connectedMachines)
        {
            float mEnergyCost = gameManager.GetComponent<MachineManager>().GetMachine(m.GetComponent<MachineBehaviour>().GetMachineId()).machineEnergyCost;
            float maxOutput = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(generatorId).generatorMaxOutput;
            // A machine needs its energy cost minus the energy it already holds.
            if (currentOutput + (mEnergyCost - m.GetComponent<MachineBehaviour>().GetCurEnergy()) <= maxOutput)
            {
                currentOutput += mEnergyCost - m.GetComponent<MachineBehaviour>().GetCurEnergy();
                count++;
            }
        }
        poweredMachines = new GameObject[count];

        currentOutput = 0;
        countTwo = 0;
        //now supply them
        int index = -1;
        foreach (GameObject m in connectedMachines)
        {
            index++;
            float mEnergyCost = gameManager.GetComponent<MachineManager>().GetMachine(m.GetComponent<MachineBehaviour>().GetMachineId()).machineEnergyCost;
            float maxOutput = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(generatorId).generatorMaxOutput;
            // Example: max output 10, two machines each needing 6. The first fits (0 + 6 ≤ 10) and
            // is fully supplied. The second does not (6 + 6 > 10), so the else branch gives it the
            // remaining 4 without marking it powered. currentOutput then equals 10, so later
            // machines get nothing.
            if (currentOutput + (mEnergyCost - m.GetComponent<MachineBehaviour>().GetCurEnergy()) <= maxOutput)
            {
                machineOutputs[index] = mEnergyCost - m.GetComponent<MachineBehaviour>().GetCurEnergy();
                currentOutput += mEnergyCost - m.GetComponent<MachineBehaviour>().GetCurEnergy();
                m.GetComponent<MachineBehaviour>().AddEnergy(mEnergyCost - m.GetComponent<MachineBehaviour>().GetCurEnergy());
                poweredMachines[countTwo] = m.transform.gameObject;
                countTwo++;
            }
            else if (currentOutput < maxOutput)
            {
                machineOutputs[index] = maxOutput - currentOutput;
                m.GetComponent<MachineBehaviour>().AddEnergy(maxOutput - currentOutput);
                currentOutput += maxOutput - currentOutput;
            }
        }

        foreach (var p in poweredMachines)
            if (p != null)
                p.GetComponent<MachineBehaviour>().SetPower(true);


    }

    public void ResetConnections()
    {
        ResetConnectionsServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    public void ResetConnectionsServerRpc()
    {
        ResetConnectionsClientRpc();
    }

    [ClientRpc]
    public void ResetConnectionsClientRpc()
    {
        isOn = false;

        if (transform.Find("Canvas").transform.Find("NoEnergy") != null)
            transform.Find("Canvas").transform.Find("NoEnergy").GetComponent<SpriteRenderer>().enabled = !isOn;
        if (transform.Find("Canvas").transform.Find("HasEnergy") != null)
            transform.Find("Canvas").transform.Find("HasEnergy").GetComponent<SpriteRenderer>().enabled = isOn;

        currentOutput = 0;
        // count steps through connectedMachines and machineOutputs together, so each index refers
        // to the same machine in both.
        int count = 0;
        foreach (var m in connectedMachines)
        {
            // A demolished machine has nothing left to take back
            if (m == null) { count++; continue; }
            // Takes back the amount this generator added, leaving the machine's energy as it was
            // before that supply.
            m.GetComponent<MachineBehaviour>().AddEnergy(-machineOutputs[count]);
            m.GetComponent<MachineBehaviour>().SetPower(false);
            count++;
        }
    }

    void OnDrawGizmosSelected()
    {
        // With no GameManager reference yet, as in the editor before Start, the sphere is drawn
        // with radius 0.
        float gRange = 0;
        if (gameManager != null)
            gRange = gameManager.transform.GetComponent<GeneratorManager>().GetGenerator(generatorId).generatorRange;
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, gRange);
    }
}
