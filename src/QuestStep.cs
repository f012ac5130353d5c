using UnityEngine;

public class QuestStep : MonoBehaviour
{
    [SerializeField] private string stepDescription;

    // Start is called before the first frame update
    void Start()
    {
        // Show this step's description on the quest it belongs to
        transform.parent.GetComponent<QuestBehaviour>().SetDescription(stepDescription);
    }
}
