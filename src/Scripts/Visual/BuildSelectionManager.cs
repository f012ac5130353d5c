/*
 * Drives a radial build menu: the mouse position around the screen centre picks one of eight
 * slots, whose machine or generator details are shown, and a click hands the choice to the
 * PlayerBehaviour. Each frame Update reads whether the player is selecting, refreshes slot unlock
 * flags from the GameManager, then works out the mouse angle and distance and either highlights a
 * sector or hides the selector and clears the labels. Slot icons are the children following the
 * child named Slot1 in sibling order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;

public class BuildSelectionManager : MonoBehaviour
{
    private PlayerBehaviour playerBehaviour;
    private bool buildSelection = false;

    [SerializeField]private Transform selectObject;
    [SerializeField]private Slots[] slots;
    [SerializeField]private TextMeshProUGUI buildNameLabel;
    [SerializeField]private TextMeshProUGUI buildDescriptionLabel;
    [SerializeField]private TextMeshProUGUI buildCostLabel;

    private Transform center;
    private Vector2 centerPos;

    private int slot1Index = 0;
    // Start is called before the first frame update
    void Start()
    {
        playerBehaviour = this.transform.GetComponentInParent<PlayerBehaviour>();
        center = transform;
        // Slot i's icon is looked up as the child at this index plus i.
        slot1Index = this.transform.Find("Slot1").GetSiblingIndex(); 
    }

    // Update is called once per frame
    void Update()
    {
        centerPos = new Vector2 (Screen.width/2, Screen.height/2);
        buildSelection = playerBehaviour.GetIsSelectingBuild();

        // The mask is on while the player is not selecting and off while the menu is open.
        this.GetComponent<RectMask2D>().enabled = !buildSelection;

        UpdateUnlockBuild();

        Vector2 dir =  (Vector2)center.position - (Vector2)Input.mousePosition;
        // dir points from the mouse to the centre, so adding 180 gives the mouse's angle around
        // the centre in the range 0 to 360 degrees.
        float angle = Mathf.Atan2(dir.y, dir.x)* Mathf.Rad2Deg;
        angle = angle + 180;
        // Distance is rescaled to a 1129-pixel-wide reference, so the 80 to 208 ring grows with
        // screen width; on a 2258-wide screen it spans 160 to 416 pixels.
        if(Vector2.Distance(centerPos, Input.mousePosition) * (1129f/Screen.width) > 80 && Vector2.Distance(centerPos, Input.mousePosition) * (1129f/Screen.width) < 208){
            selectObject.GetComponent<Image>().enabled = true;
            int i = 0;
            int j = 0;
            for (int k = 0; k < 360; k+=45){
                if(angle >= k && angle < k + 45){
                    // Maps sector i to a slot index: sector 0 (0 to 45 degrees) gives 9, folded to
                    // slot 1; sector 1 gives slot 0; sectors 2 to 7 give slots 7 down to 2.
                    j = 9 - i;
                    if(j < 0){
                        j = j * (-1);
                    }
                    else if (j >  7){
                        j = j - 8;
                    }
                    // The highlight's z rotation is k minus 45, for example 0 for the 45 to 90
                    // degree sector.
                    selectObject.eulerAngles = new Vector3(0,0,k - 45);
                    if(slots[j].unlocked){
                        // buildType 0 reads from MachineManager and 1 from GeneratorManager, both
                        // by buildIndex.
                        switch (slots[j].buildType){
                            case 0:{
                                transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = true;
                                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(slots[j].buildIndex).machineName;
                                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(slots[j].buildIndex).machineDescription;
                                buildCostLabel.text = "Bolts: " + GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(slots[j].buildIndex).machineCost.ToString();
                                break;
                            }
                            case 1:{
                                transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = true;
                                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(slots[j].buildIndex).generatorName;
                                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(slots[j].buildIndex).generatorDescription;
                                buildCostLabel.text = "Bolts: " + GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(slots[j].buildIndex).generatorCost.ToString();
                                break;
                            }
                        }
                    }else{
                        buildNameLabel.text = "";
                        buildDescriptionLabel.text = "";
                        buildCostLabel.text = "";

                        transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = false;
                    }
                    // A click counts only on an unlocked slot, and SelectBuild passes it on only
                    // while selecting.
                    if(Input.GetButtonDown("Fire1") && slots[j].unlocked){
                        SelectBuild(slots[j].buildType,slots[j].buildIndex);
                    }

                }
                i++;
            }
        }else{
            selectObject.GetComponent<Image>().enabled = false;
            buildNameLabel.text = "";
            buildDescriptionLabel.text = "";
            buildCostLabel.text = "";
            transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = false;
        }
    }

    public void UpdateUnlockBuild()
    {   
        int i = 0;
        foreach (Slots slot in slots){
            // Writing through the foreach variable works because Slots is a class, so the flag
            // lands on the array element itself.
            slot.unlocked = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().GetSlotUnlocked(i);
            if (this.transform.GetChild(slot1Index + i).transform.GetComponentInChildren<Image>() != null)
            {
                this.transform.GetChild(slot1Index + i).transform.GetComponentInChildren<Image>().enabled = slot.unlocked;
            }
            i++;
        }
    }

    public void SelectBuild(int buildType = 0, int buildIndex = 0){
        if(buildSelection){
            playerBehaviour.SetBuildSelection(buildType, buildIndex);
        }
    }

    /// <summary>
    /// Sets only name and description, leaving the cost label and bolt icon untouched; any other
    /// build type changes nothing.
    /// </summary>
    public void SetDescriptionText(int buildType, int buildIndex){
        switch (buildType){
            case 0:{
                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(buildIndex).machineName;
                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(buildIndex).machineDescription;
                break;
            }
            case 1:{
                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(buildIndex).generatorName;
                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(buildIndex).generatorDescription;
                break;
            }
        }
    }
}
