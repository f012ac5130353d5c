using UnityEngine;

public class Dissolver : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Give every renderer of this copy the dissolve material of the GameManager
        Material dissolveMaterial = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().GetDissolveMaterial();
        foreach (Renderer objectRenderer in GetComponentsInChildren<Renderer>())
        {
            objectRenderer.material = dissolveMaterial;
        }
    }
}
