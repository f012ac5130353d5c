using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SplashUnlockBehaviour : MonoBehaviour
{
    [SerializeField]
    private string splashText = "";

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private TextMeshProUGUI splashLabel;

    [SerializeField]
    private RectMask2D mask;

    [SerializeField]
    private float transitionSpeed = 1.0f;

    [SerializeField]
    private float splashDuration = 4.0f;

    // The part of a softness step that has not yet made a whole pixel
    private float softnessStep;

    // Start is called before the first frame update
    void Start()
    {
        // The splash is removed after splashDuration, however far the animation has got.
        Destroy(transform.gameObject, splashDuration);
        splashLabel.text = splashText;
    }

    // Update is called once per frame
    void Update()
    {
        // Scale grows by transitionSpeed per second on every axis, with no upper limit.
        backgroundImage.GetComponent<RectTransform>().localScale = backgroundImage.GetComponent<RectTransform>().localScale + new Vector3(Time.deltaTime * transitionSpeed, Time.deltaTime * transitionSpeed, Time.deltaTime * transitionSpeed);
        splashLabel.GetComponent<RectTransform>().localScale = splashLabel.GetComponent<RectTransform>().localScale + new Vector3(Time.deltaTime * transitionSpeed, Time.deltaTime * transitionSpeed, Time.deltaTime * transitionSpeed);
        // Softness takes whole pixels only, so the fraction carries over. At speed 1 and 60 fps
        // each frame adds about 0.017, so softness x drops by 1 roughly once a second.
        softnessStep += Time.deltaTime * transitionSpeed;
        mask.softness = mask.softness - new Vector2Int((int)softnessStep, 0);
        softnessStep -= (int)softnessStep;
    }
}
