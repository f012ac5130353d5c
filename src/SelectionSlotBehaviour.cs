/*
 * Build-selection slot that darkens while the pointer is over it. While hovered, it passes its
 * build type and index to the parent BuildSelectionManager for the description text, and on a
 * Fire1 press it selects that build if the slot is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SelectionSlotBehaviour : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private bool mouseHover = false;

    [SerializeField]
    private int buildType = 0;

    [SerializeField]
    private int buildIndex = 0;

    [SerializeField]
    private bool unlocked = false;


    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (mouseHover)
        {
            // This runs on every hovered frame, so the description follows whichever slot the
            // pointer is over.
            transform.GetComponentInParent<BuildSelectionManager>().SetDescriptionText(buildType, buildIndex);
            // Locked slots still show their description but ignore clicks.
            if (Input.GetButtonDown("Fire1") && unlocked)
            {
                transform.GetComponentInParent<BuildSelectionManager>().SelectBuild(buildType, buildIndex);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseHover = true;
        // Hovering sets black at 0.7 alpha, and leaving restores 0.5.
        Color changeColor = Color.black;
        changeColor.a = 0.7f;
        if (GetComponent<Image>() != null)
        {
            GetComponent<Image>().color = changeColor;
        }
        // GetComponentInChildren also searches this object itself, so when this object has an
        // Image, that same Image is set twice.
        if (GetComponentInChildren<Image>() != null)
        {
            GetComponentInChildren<Image>().color = changeColor;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        mouseHover = false;
        Color changeColor = Color.black;
        changeColor.a = 0.5f;
        if (GetComponent<Image>() != null)
        {
            GetComponent<Image>().color = changeColor;
        }
        if (GetComponentInChildren<Image>() != null)
        {
            GetComponentInChildren<Image>().color = changeColor;
        }
    }

}
