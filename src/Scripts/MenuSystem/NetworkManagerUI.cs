/*
 * Wires the main menu in Awake: the server, host and client buttons start Netcode in that mode,
 * then hide the menu canvas and the MenuCamera object. The client button first sets the transport
 * address from the IPInput field. A color button toggles a color wheel and, in Update, always
 * shows the wheel's picked color; F11 toggles fullscreen and the quit button exits.
 */
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public class NetworkManagerUI : MonoBehaviour
{
    [SerializeField]
    private Button serverBtn;
    [SerializeField]
    private Button hostBtn;
    [SerializeField]
    private Button clientBtn;

    [SerializeField]
    private Button quitBtn;

    [SerializeField]
    private Button colorPickerBtn;

    [SerializeField]
    private GameObject colorWheel;

    private void Awake()
    {
        // The menu canvas starts visible; each start button hides it again.
        transform.parent.GetComponent<Canvas>().enabled = true;

        colorPickerBtn.GetComponent<Image>().color = colorWheel.GetComponent<ColorPaletteController>().GetPickedColorImage().color;
        colorWheel.SetActive(false);
        colorPickerBtn.onClick.AddListener(() =>
        {
            colorWheel.SetActive(!colorWheel.activeSelf);
        });

        serverBtn.onClick.AddListener(() => {
            NetworkManager.Singleton.StartServer();

            transform.parent.GetComponent<Canvas>().enabled = false;
            GameObject.Find("MenuCamera").SetActive(false);
        });

        hostBtn.onClick.AddListener(() => {
            NetworkManager.Singleton.StartHost();


            transform.parent.GetComponent<Canvas>().enabled = false;
            GameObject.Find("MenuCamera").SetActive(false);


        });

        clientBtn.onClick.AddListener(() => {
            string ip = transform.Find("IPInput").transform.GetComponent<TMP_InputField>().text;

            // Only the address changes; the port keeps its configured value, and it must be set
            // before StartClient reads it.
            GameObject.Find("NetworkManager").GetComponent<UnityTransport>().ConnectionData.Address = ip;
            NetworkManager.Singleton.StartClient();

            transform.parent.GetComponent<Canvas>().enabled = false;
            GameObject.Find("MenuCamera").SetActive(false);


        });

        quitBtn.onClick.AddListener(() => {

            Application.Quit();
        });
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F11)) Screen.fullScreen = !Screen.fullScreen;
        // Copied every frame so the button follows the wheel while it is being used.
        colorPickerBtn.GetComponent<Image>().color = colorWheel.GetComponent<ColorPaletteController>().GetPickedColorImage().color;


    }
}
