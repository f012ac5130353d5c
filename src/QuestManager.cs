/*
 * Keeps up to maxActiveQuests quests running over the network, handing out quest prefabs in array
 * order and pairing each with a UI row. On the server, Update compacts the parallel questInstances
 * and questUIInstances arrays, sends each active quest's order, step, name and description to
 * clients through client RPCs, and spawns the next prefab when a slot is free. AddCompletedQuest
 * despawns a finished quest and its row, which frees the slot for a later Update. Every place that
 * fills, clears or moves a slot in one array does the same in the other, so slot i of both arrays
 * refers to the same quest.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Unity.Netcode;

public class QuestManager : NetworkBehaviour
{
    [SerializeField]
    private GameObject[] questPrefabs;
    [SerializeField]
    private int questIndex;
    [SerializeField]
    private GameObject[] questInstances;
    [SerializeField]
    private GameObject[] questUIInstances;
    [SerializeField]
    private int maxActiveQuests = 1;
    [SerializeField]
    private int questInstanceLength;
    private Transform questList;
    [SerializeField]
    private List<GameObject> questsCompleted = new List<GameObject>();
    
    [Header("GameManager UI")]
    [SerializeField]
    private GameObject questRowPrefab;
    private Transform questGrid;
    
    void Start()
    {
        // Both lookups depend on the child layout: child 0 holds the quest objects, and the grid
        // sits four levels down under child 1, which also carries the Canvas that Update toggles.
        questList = transform.GetChild(0);
        questGrid = transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0);
        // Both arrays are rebuilt at maxActiveQuests length, which replaces any values set in the
        // Inspector.
        questInstances = new GameObject[maxActiveQuests];
        questUIInstances = new GameObject[maxActiveQuests];
    }

    // Update is called once per frame
    void Update()
    {
        //Showing the quest panel only while the quest grid has entries
        if (questGrid.childCount > 0) {
            // This part runs on every peer, so each one shows or hides the panel based on its own
            // grid.
            transform.GetChild(1).GetComponent<Canvas>().enabled = true;
        } else if (transform.childCount > 1) {
            transform.GetChild(1).GetComponent<Canvas>().enabled = false;
        }
        
        if (!IsServer) return;

        //Update Order 
        SortQuestList();
        // Because the arrays were just compacted, count equals the array slot, so the quest in
        // slot n gets sibling index n and label row n.
        int count = 0;
        foreach (var questInstance in questInstances)
        {
            if (questInstance != null)
            {
                SetSiblingIndexClientRpc(questInstance.GetComponent<NetworkObject>(), count);
                int step = questInstance.GetComponent<QuestBehaviour>().GetCurQuestStep();
                // The name and description are read from the questList child at position count,
                // not from questInstance itself.
                string questName = questList.GetChild(count).GetComponent<QuestBehaviour>().GetQuestName();
                string questDescription = questList.GetChild(count).GetComponent<QuestBehaviour>().GetDescription();
                // This is sent every frame for every active quest, and the client side only
                // advances steps when the sent step is ahead.
                SetQuestLabels(questUIInstances[count], questInstance, step, count, questName, questDescription);
                questUIInstances[count].transform.localScale = Vector3.one;
                count++;
            }
        }

        //Checking if there are no quest prefabs
        if (questPrefabs.Length == 0) return;

        //checking if questIndex is out of bound
        if (questIndex >= questPrefabs.Length) return;

        // Counted after compaction, so this is also the index of the first free slot: [A, B, null]
        // gives 2, and the new quest goes into slot 2.
        questInstanceLength = 0;
        foreach (GameObject obj in questInstances) {
            if (obj != null) questInstanceLength++;
        }
        
        //Checking if questInstance is less than the max
        if (questInstanceLength < maxActiveQuests)
        {
            //Get next index if there are gaps
            SortQuestList();
            
             
            if (IsServer) {       
                Debug.Log("New Quest!");
                // All code that instantiate UInstances should be called by server
                questInstances[questInstanceLength] = Instantiate(questPrefabs[questIndex], questList); //Spawn Quest
                questUIInstances[questInstanceLength] = Instantiate(questRowPrefab, questGrid); //Spawn UI

                questInstances[questInstanceLength].GetComponent<NetworkObject>().Spawn(true);
                questUIInstances[questInstanceLength].GetComponent<NetworkObject>().Spawn(true);
                

                // Each prefab spawns once, and when questIndex reaches questPrefabs.Length the
                // early return above stops further spawns.
                questIndex++;
            }

            SortQuestList();
                
            //Setting the parents
            if (questInstances[questInstanceLength] != null)
            {
                questInstances[questInstanceLength].transform.SetParent(questList);
                questInstances[questInstanceLength].transform.localScale = Vector3.one;
            }
            if (questUIInstances[questInstanceLength] != null)
            {
                questUIInstances[questInstanceLength].transform.SetParent(questGrid);
                questUIInstances[questInstanceLength].transform.localScale = Vector3.one;
            }
        }
    }

    [ClientRpc]
    private void SetSiblingIndexClientRpc(NetworkObjectReference networkObjectReference, int index)
    {
        networkObjectReference.TryGet(out var networkObject);
        networkObject.transform.SetSiblingIndex(index);
    }

    /// <summary>
    /// Server-side wrapper that turns the row and quest objects into NetworkObject references for
    /// the RPC.
    /// </summary>
    public void SetQuestLabels(GameObject questUIInstance, GameObject questInstance, int curQuestStep = 0, int index = 0, string questName="", string questDescription="" ) {
        SetQuestLabelsClientRpc(questUIInstance.GetComponent<NetworkObject>(), questInstance.GetComponent<NetworkObject>(), curQuestStep, index, questName, questDescription);
    }

    /// <summary>
    /// Runs on clients: finds the objects tagged QuestList and QuestGrid, catches the quest at that
    /// index up to curQuestStep, binds its labels to the matching grid row once, then sets its name
    /// and description text.
    /// </summary>
    [ClientRpc]
    public void SetQuestLabelsClientRpc( NetworkObjectReference questUINetworkReference, NetworkObjectReference questNetworkReference, int curQuestStep = 0, int index = 0, string questName="", string questDescription="" ) {
        questUINetworkReference.TryGet(out var questUINetworkObject);
        questNetworkReference.TryGet(out var questNetworkObject);

        GameObject questList = GameObject.FindGameObjectWithTag("QuestList");
        GameObject questGrid = GameObject.FindGameObjectWithTag("QuestGrid");

        SortQuestList();

        // Nothing happens until this client has a quest object at that index.
        if (index < questList.transform.childCount) 
        {
            if (questList.transform.GetChild(index).GetComponent<QuestBehaviour>().GetCurQuestStep() < curQuestStep)
            {
                // AdvanceQuestStep is called once per missing step, each time with the quest's
                // current last child: a local step of 1 with a curQuestStep of 3 runs curStep 1
                // and 2, so two calls.
                for (int curStep = questList.transform.GetChild(index).GetComponent<QuestBehaviour>().GetCurQuestStep(); curStep < curQuestStep; curStep++) {
                    if (
                        questList.transform.childCount > 0 &&
                        questList.transform.GetChild(index).childCount > 0
                    ) {
                        // The newest step is the last child: the ones before it are destroyed at the end of the frame
                        questList.transform.GetChild(index).GetComponent<QuestBehaviour>().AdvanceQuestStep(questList.transform.GetChild(index).GetChild(questList.transform.GetChild(index).childCount - 1).gameObject);
                    }
                }
            }
            
            // Labels are bound only once, with row child 0 used as the name text and child 1 as
            // the description text.
            if (!questList.transform.GetChild(index).GetComponent<QuestBehaviour>().hasQuestNameLabel()) {
                questList.transform.GetChild(index).GetComponent<QuestBehaviour>().SetQuestNameLabel( questGrid.transform.GetChild(index).GetChild(0).GetComponent<TextMeshProUGUI>() );
            }

            if (!questList.transform.GetChild(index).GetComponent<QuestBehaviour>().hasQuestDescription()) {
                questList.transform.GetChild(index).GetComponent<QuestBehaviour>().SetQuestDescriptionLabel( questGrid.transform.GetChild(index).GetChild(1).GetComponent<TextMeshProUGUI>() );
            }

            questList.transform.GetChild(index).GetComponent<QuestBehaviour>().SetDescription(questDescription);
            questList.transform.GetChild(index).GetComponent<QuestBehaviour>().SetQuestName(questName);
        }
    }

    /// <summary>
    /// Server only. Despawns the matching quest and its UI row, clears both slots, records the
    /// quest and compacts the arrays so Update can fill the gap. The quest is recorded even when no
    /// slot matches.
    /// </summary>
    public void AddCompletedQuest(GameObject completedQuest) {
        if (!IsServer) return;
        var count = 0;
        foreach (var questInstance in questInstances) {
            if (questInstance == completedQuest) {
                questInstances[count].GetComponent<NetworkObject>().Despawn(true);
                questInstances[count] = null;
                questUIInstances[count].GetComponent<NetworkObject>().Despawn(true);
                questUIInstances[count] = null;
                break;
            }
            count++;
        }
        questsCompleted.Add(completedQuest);
        SortQuestList();
    }

    /// <summary>
    /// Compacts both arrays in place and keeps their order: each null slot i takes the first
    /// non-null slot after it, and the UI entry moves along with it, so [A, null, B] becomes [A, B,
    /// null].
    /// </summary>
    public void SortQuestList()
    {
        for (int i = 0; i < questInstances.Length; i++) {
            if (questInstances[i] == null) {
                for (int j = i + 1; j < questInstances.Length && questInstances[i] == null; j++) {
                    if (questInstances[j] != null) {
                        questInstances[i] = questInstances[j];
                        questInstances[j] = null;
                        questUIInstances[i] = questUIInstances[j];
                        questUIInstances[j] = null;
                    }
                }
            }
        }
    }
}
