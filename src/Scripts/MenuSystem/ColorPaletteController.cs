/*
 * On Awake, every Button under this object, inactive ones included, gets a listener that copies
 * that button's Image colour into pickedColorImage, which GetPickedColorImage hands out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPaletteController : MonoBehaviour
{
    [SerializeField]
    private Image pickedColorImage;

    private void Awake()
    {
        // Every swatch button of the wheel picks its own color
        foreach (Button swatch in GetComponentsInChildren<Button>(true))
        {
            swatch.onClick.AddListener(() => {
                pickedColorImage.color = swatch.GetComponent<Image>().color;
            });
        }
    }

    public Image GetPickedColorImage()
    {
        return pickedColorImage;
    }
}
