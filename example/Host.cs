// Plays Unity's part for the typed commands: the keyboard, the mouse and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the built scene from text commands. The scene is built when a Host is constructed,
/// through the field initializer.
/// </summary>
public class Host
{
    public readonly GameScene Scene = GameScene.Build();
    /// <summary>
    /// The last object sent a pointer-enter, kept between commands so the next hover can send it a
    /// pointer-exit first.
    /// </summary>
    GameObject hovered;

    /// <summary>
    /// IsOwner needs a spawned object owned by the local client id, and only a server can spawn, so
    /// this stays null until networking has started.
    /// </summary>
    public static GameObject Player => GameObject.FindGameObjectsWithTag("Player").FirstOrDefault(p => p.GetComponent<NetworkObject>().IsOwner);

    // Runs one command; false once the game has quit.
    public bool Execute(string line)
    {
        // Splits into at most three parts, so the last part keeps its inner spaces: "type
        // PlayerNameInput Red Fox" gives name "PlayerNameInput" and rest "Red Fox".
        string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        string name = parts.Length > 1 ? parts[1] : "", rest = parts.Length > 2 ? parts[2] : "";
        // The target is looked up for every verb, even verbs that ignore it, and a missing object
        // leaves it null.
        GameObject target = GameObject.Find(name);
        // When a case's when clause fails, such as click on an object without a Button, control
        // ends in the default branch, which prints "cannot do".
        switch (parts[0])
        {
            case "click" when target != null && target.GetComponent<Button>() != null:
                target.GetComponent<Button>().onClick.Invoke();
                Engine.Frame();
                break;
            case "type" when target != null && target.GetComponent<TMP_InputField>() != null:
                target.GetComponent<TMP_InputField>().text = rest;
                Engine.Frame();
                break;
            case "press":
                Input.Press(name);
                Engine.Frame();
                break;
            case "hold":
                Input.Hold(name, true);
                // Keeps the key down through Engine.Run for the amount given in rest, then
                // releases it. An unreadable amount gives 0.
                Engine.Run(Number(rest));
                Input.Hold(name, false);
                break;
            case "look" when Player != null:
                Look(name);
                Engine.Frame();
                break;
            case "mouse":
                // x comes from the second word and y from the third.
                Input.mousePosition = new Vector3(Number(name), Number(rest), 0);
                Engine.Frame();
                break;
            case "hover" when target != null:
                // The previous object always gets its exit first, even when the same object is
                // hovered again.
                hovered?.GetComponent<IPointerExitHandler>()?.OnPointerExit(new PointerEventData());
                hovered = target;
                target.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(new PointerEventData());
                Engine.Frame();
                break;
            case "wait":
                Engine.Run(Number(name));
                break;
            default:
                Console.WriteLine("cannot do: " + line);
                break;
        }
        // Checked after every verb, so any command that makes the game quit ends the loop in
        // Program.
        return !Application.HasQuit;
    }

    /// <summary>
    /// Invariant culture makes "0.5" read the same in every locale, and text that does not parse
    /// becomes 0.
    /// </summary>
    static float Number(string text) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : 0;

    // The mouse look: turns the camera root to the nearest active object whose name starts with the given one.
    static void Look(string name)
    {
        Transform eye = Player.transform.Find("PlayerCameraRoot");
        GameObject target = Engine.SceneObjects.Where(o => o.activeInHierarchy && o.name.StartsWith(name))
            .OrderBy(o => Vector3.Distance(o.transform.position, eye.position)).FirstOrDefault();
        if (target == null) return;
        Vector3 d = target.transform.position - eye.position;
        // Yaw turns from +z toward +x, so d = (1, 0, 1) gives 45. Pitch is negated because a
        // positive x rotation tilts the view down, so d = (0, -1, 1) gives pitch 45, looking down.
        float yaw = MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
        eye.rotation = Quaternion.Euler(pitch, yaw, 0);
    }

    // The screen: each active, enabled label, bar, icon and camera under no hidden canvas.
    public string Screen()
    {
        var lines = new List<string>();
        // Lines follow Engine.SceneObjects order. A label prints only with non-empty text and is
        // marked "(red)" only when its colour exactly matches Color.red.
        foreach (GameObject o in Engine.SceneObjects.Where(o => o.activeInHierarchy && Visible(o.transform)))
        {
            if (o.GetComponent<TextMeshProUGUI>() is { enabled: true } label && label.text != "")
                lines.Add($"{o.name}: {label.text}" + (label.color == Color.red ? " (red)" : ""));
            // Values print with up to two decimals, for example 2.5/8.
            if (o.GetComponent<Slider>() is { enabled: true } slider) lines.Add($"{o.name}: {slider.value:0.##}/{slider.maxValue:0.##}");
            if (o.GetComponent<SpriteRenderer>() is { enabled: true }) lines.Add($"[{o.name}]");
            if (o.GetComponent<Camera>() is { enabled: true } camera) lines.Add($"camera {o.name}: field of view {camera.fieldOfView}");
        }
        // This line appears only once a locally owned player exists.
        if (Player is GameObject player)
            lines.Add($"player at {player.transform.position}, holding {(player.GetComponent<PlayerBehaviour>().GetIsHoldingItem() ? "an item" : "nothing")}, "
                + $"body {player.transform.Find("Capsule").Find("Body").GetComponent<MeshRenderer>().material.color}");
        if (NetworkManager.Singleton is { IsListening: true } network)
            lines.Add($"network: {(network.IsHost ? "host" : network.IsServer ? "server" : "client")}, address "
                + GameObject.Find("NetworkManager").GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Address);
        if (UnityEngine.Screen.fullScreen) lines.Add("full screen");
        return string.Join(Environment.NewLine, lines.Prepend("-- screen --"));
    }

    /// <summary>
    /// Walks up through the parents, and reaching past the root counts as visible. An object
    /// without a Canvas passes this test, but a disabled Canvas on the object or on any ancestor
    /// hides it.
    /// </summary>
    static bool Visible(Transform t) => t == null || (t.GetComponent<Canvas>() is not { enabled: false } && Visible(t.parent));
}
