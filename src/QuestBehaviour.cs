/*
 * Runs a quest as a chain of step prefabs created as children of this object. Start creates step 0
 * and sets curQuestStep to 1, so it counts the steps created so far. AdvanceQuestStep is given the
 * finished step's instance, destroys it and creates the next one; after the last step it reports
 * the quest to a QuestManager two levels up. On the server, Start also makes every client reparent
 * the quest under the GameManager's QuestList, and Update copies the name and current description
 * into labels passed in through the setters.
 */
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public class QuestBehaviour : NetworkBehaviour
{
    [Header("Quest Name")]
    [SerializeField]  private string questName;


    [Header("Quest Steps")]
    [SerializeField] private GameObject[] questStepPrefab;


    [Header("Debug Only")]
    [SerializeField] private string curStepDescription;
    [SerializeField] private int curQuestStep;
    [SerializeField] private int maxQuestStep;



    private bool serverStatus = false;



    TextMeshProUGUI questNameLabel;
    TextMeshProUGUI questDescriptionLabel;

    // Start is called before the first frame update
    void Start()
    {
        transform.localScale = Vector3.one;
        // Only the server starts the reparent, and its ClientRpc then runs on every client,
        // including a host.
        if (IsServer)
            ReParentServerRpc();
        // An empty prefab array makes the next line throw an index error.
        maxQuestStep = questStepPrefab.Length;
        Instantiate(questStepPrefab[curQuestStep],transform);
        // curQuestStep now indexes the next prefab to create.
        ++curQuestStep;
        Debug.Log("StartingStep");
    }


    // Update is called once per frame
    void Update()
    {

        // serverStatus latches true in the first frame this runs on the server, and
        // GetServerStatus returns it.
        if (IsServer && !serverStatus)
        {
            serverStatus = true;
        }

        if (questNameLabel != null)
        {
            questNameLabel.text = questName;
        }
        if (questDescriptionLabel != null)
        {
            questDescriptionLabel.text = curStepDescription;
        }
    }





    [ServerRpc(RequireOwnership = false)]
    private void ReParentServerRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        ReParentClientRpc();
    }

    [ClientRpc]
    private void ReParentClientRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        // Needs an object tagged GameManager with a direct child named QuestList; FinishQuest
        // reaches the QuestManager through this nesting.
        transform.SetParent(GameObject.FindGameObjectWithTag("GameManager").transform.Find("QuestList"));
    }



    public string GetQuestName()
    {
        return questName;
    }

    public bool GetServerStatus()
    {
        return serverStatus;
    }




    public int GetCurQuestStep()
    {
        return curQuestStep;
    }



    public string GetDescription()
    {
        return curStepDescription;
    }
    public void SetDescription(string description)
    {
        curStepDescription = description;
    }



    public void SetQuestName(string questName)
    {
        this.questName = questName;
    }

    public void SetQuestNameLabel(TextMeshProUGUI questNameLabel)
    {
        this.questNameLabel = questNameLabel;
    }

    public void SetQuestDescriptionLabel(TextMeshProUGUI questDescriptionLabel)
    {
        this.questDescriptionLabel = questDescriptionLabel;
    }


    public bool hasQuestNameLabel()
    {
        if(questNameLabel != null)
        {
            return true;
        }
        return false;
    }

    public bool hasQuestDescription()
    {
        if(questDescriptionLabel != null) {
            return true;
        }
        return false;
    }


    /// <summary>
    /// With three prefabs, Start creates step 0 and curQuestStep is 1; the first two calls create
    /// steps 1 and 2 and bring it to 3; the third call, where 3 &gt;= 3, destroys the last step and
    /// finishes the quest.
    /// </summary>
    public void AdvanceQuestStep(GameObject curQuestStepInstance)
    {
        Debug.Log("Step Advanced");
        Debug.Log("curQuestStep: " + curQuestStep);
        if(curQuestStep <  maxQuestStep) { 
            Instantiate(questStepPrefab[curQuestStep],transform);
            Debug.Log("Step Instantiated");
            Destroy(curQuestStepInstance);
            ++curQuestStep;
            return;
        }
        if(curQuestStep >= maxQuestStep) {
            Destroy(curQuestStepInstance);
            this.FinishQuest();
        }
    }


    public void FinishQuest()
    {
        Debug.Log("FinishedQuest");
        // parent is QuestList and parent.parent is the GameManager object, which must carry the
        // QuestManager.
        this.transform.parent.parent.GetComponent<QuestManager>().AddCompletedQuest(this.gameObject);
    }





}
