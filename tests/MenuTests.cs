using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void HostHidesTheMenuAndSpawnsAnOwnedPlayer()
    {
        TestGame game = null;
        // Hosting must finish without any exception reaching the console, which Logged captures
        // for the duration of the call.
        Assert.DoesNotContain("Exception", TestGame.Logged(() => game = TestGame.Hosted()));
        Assert.True(NetworkManager.Singleton.IsHost);
        // Once hosting starts, the menu canvas is disabled and the menu camera is removed, so only
        // the player's own camera and listener stay active.
        Assert.False(TestGame.Get<Canvas>("MenuCanvas").enabled);
        Assert.Null(TestGame.Find("MenuCamera"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Assert.True(game.Player.GetComponent<NetworkObject>().IsOwner);
        Assert.True(game.PlayerPart("PlayerCameraRoot").GetComponent<Camera>().enabled);
        Assert.True(game.PlayerPart("PlayerCameraRoot").GetComponent<AudioListener>().enabled);
        Assert.True(game.Scene.Machine.GetComponent<NetworkObject>().IsSpawned);
        Assert.True(game.Scene.GameManager.GetComponent<NetworkObject>().IsSpawned);
    }

    [Fact]
    public void ServerClientQuitFullScreenAndColourWheel()
    {
        // The server button starts a server that is not also a client, so no player object is
        // spawned.
        new TestGame().Do("click ServerBtn");
        Assert.True(NetworkManager.Singleton.IsServer && !NetworkManager.Singleton.IsClient);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));

        var game = new TestGame().Do("type IPInput 127.0.0.2", "click ClientBtn");
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
        // The address typed into IPInput is the one the transport connects to.
        Assert.Equal("127.0.0.2", TestGame.Get<UnityTransport>("NetworkManager").ConnectionData.Address);

        game = new TestGame();
        Assert.Null(TestGame.Find("ColorWheel"));
        game.Do("click PlayerColorPickerBtn");
        Assert.NotNull(TestGame.Find("ColorWheel"));
        // The picker button toggles the wheel, so a second click closes it.
        game.Do("click PlayerColorPickerBtn");
        Assert.Null(TestGame.Find("ColorWheel"));
        // F11 flips full screen, so compare against the starting state rather than a fixed value.
        bool fullScreen = UnityEngine.Screen.fullScreen;
        game.Do("press F11");
        Assert.NotEqual(fullScreen, UnityEngine.Screen.fullScreen);
        Assert.False(game.Host.Execute("click QuitBtn"));
    }

    [Fact]
    public void TypedNameAndPickedColourReachThePlayerAndTheGameManagerRecordsItOnce()
    {
        var game = new TestGame().Do("type PlayerNameInput Ada", "click PlayerColorPickerBtn", "click Green", "click HostBtn", "wait 0.1");
        Assert.Equal("Ada", game.PlayerPart("DisplayCanvas/PlayerName").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(Color.green, TestGame.Get<Image>("PlayerColorPickerBtn").color);
        Assert.Equal(Color.green, game.PlayerPart("Capsule").GetComponent<MeshRenderer>().material.color);
        Assert.Equal(Color.green, game.PlayerPart("Capsule/Body").GetComponent<MeshRenderer>().material.color);
        // The players list must hold exactly this one player, so hosting registers it once and not
        // twice.
        var players = (List<NetworkObject>)GameScene.Field(game.GameManager, "players");
        Assert.Equal(new[] { game.Player.GetComponent<NetworkObject>() }, players);
    }

    [Fact]
    public void AnEmptyNameLeavesThePlayerUnnamedUntilOneIsTyped()
    {
        var game = TestGame.Hosted("").Do("wait 0.2");
        TextMeshProUGUI label = game.PlayerPart("DisplayCanvas/PlayerName").GetComponent<TextMeshProUGUI>();
        Assert.Equal("", label.text);
        // The first name typed after spawning is kept, and a later one does not replace it.
        game.Do("type PlayerNameInput Bo", "wait 0.1", "type PlayerNameInput Cy", "wait 0.1");
        Assert.Equal("Bo", label.text);
    }
}
