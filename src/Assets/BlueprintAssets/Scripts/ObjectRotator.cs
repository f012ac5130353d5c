/*
 * Spins its GameObject about its own Y axis each frame while canRotate is set, at rotatingSpeed ×
 * 10 degrees per second, with invertDirection choosing the sign; SetState switches spinning on or
 * off.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    [SerializeField]
    private float rotatingSpeed = 10;
    [SerializeField]
    private bool canRotate = true;
    [SerializeField]
    private bool invertDirection = false;

    void Update()
    {
        if (canRotate && invertDirection)
        {
            // With the default speed of 10 this turns 100 degrees per second.
            transform.Rotate(0, rotatingSpeed * Time.deltaTime * 10, 0);
        }
        else if (canRotate && !invertDirection)
        {
            transform.Rotate(0, -rotatingSpeed * Time.deltaTime * 10, 0);
        }
    }

    public void SetState(bool canRotate)
    {
        this.canRotate = canRotate;
    }
}
