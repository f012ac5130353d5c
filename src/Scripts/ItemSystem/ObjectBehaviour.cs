/*
 * Holds per-item data for other scripts: a catalogue index, a held flag and position and rotation
 * offsets.
 */
using UnityEngine;

public class ObjectBehaviour : MonoBehaviour
{
    [SerializeField]
    private int objectIndex;

    [SerializeField]
    private bool isHeld;

    [SerializeField]
    private Vector3 positionOffset;

    [SerializeField]
    private Vector3 rotationOffset;


    public int GetId() { return objectIndex; }
    public bool IsHeld() { return isHeld; }

    public void SetHeldState(bool entry) { isHeld = entry; 
        // The first child must carry a BoxCollider; it is off while held and back on when
        // released.
        transform.GetChild(0).GetComponent<BoxCollider>().enabled = !entry;
    }
    public Vector3 GetPositionOffset() { return positionOffset; }
    public Vector3 GetRotationOffSet() { return rotationOffset; }

}
