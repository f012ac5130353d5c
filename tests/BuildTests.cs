using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildTests
{
    static string Text(string name) => TestGame.Get<TextMeshProUGUI>(name).text;
    static GameObject[] Spawned(string prefix) => TestGame.Named(prefix).Where(o => o.GetComponent<NetworkObject>() is { IsSpawned: true }).ToArray();

    [Fact]
    public void ARadialSlotGivesItsBlueprintWhichBuildsForItsCost()
    {
        var game = TestGame.Hosted().Do("press BuildMode", "wait 0.1", "mouse 1056 771");
        Assert.True(Cursor.visible);
        Assert.Equal(("Machine", "Takes an item for its value in bolts", "Bolts: 10"), (Text("BuildName"), Text("BuildDescription"), Text("BuildCost")));

        game.Do("press Fire1", "look DropPos");
        Transform blueprint = game.PlayerPart("Blueprints/MachineBlueprint");
        TextMeshProUGUI cost = blueprint.Find("Canvas").Find("Cost").Find("CostLabel").GetComponent<TextMeshProUGUI>();
        Assert.True(blueprint.gameObject.activeSelf);
        Assert.True(Vector3.Distance(game.PlayerPart("DropPos").position, blueprint.position) < 0.01f);
        Assert.Equal(Color.red, cost.color);

        game.GiveBolts(15);
        Assert.Equal(Color.white, cost.color);
        game.Do("press Fire1", "wait 0.1");
        Assert.Equal(2, Spawned("Machine").Length);
        Assert.Equal(5, game.GameManager.GetBoltAmmount());
        Assert.False(game.PlayerPart("PlayerCanvas/BuildMode").gameObject.activeSelf);
    }

    [Fact]
    public void Fire2BuildsAndStaysKeysSwitchAndTooFewBoltsBuildNothing()
    {
        var game = TestGame.Hosted();
        game.GiveBolts(10);
        game.Do("press BuildMode", "wait 0.1", "mouse 1056 771", "press Fire1", "look DropPos", "press Alpha3");
        Assert.True(game.PlayerPart("Blueprints/RangeExtenderBlueprint").gameObject.activeSelf);
        Assert.False(game.PlayerPart("Blueprints/MachineBlueprint").gameObject.activeSelf);

        game.Do("press Alpha1", "press Fire2", "wait 0.1");
        Assert.Equal(2, Spawned("Machine").Length);
        Assert.Equal(0, game.GameManager.GetBoltAmmount());
        Assert.True(game.PlayerPart("PlayerCanvas/BuildMode").gameObject.activeSelf);

        game.Do("look Defusable", "press Fire2", "wait 0.1");
        Assert.Equal(2, Spawned("Machine").Length);
        Assert.Equal(0, game.GameManager.GetBoltAmmount());
    }

    [Fact]
    public void DemolishRemovesAMachineOrGeneratorAndGivesItsCostBack()
    {
        var game = TestGame.Hosted().Do("press BuildMode", "wait 0.1", "press Drop", "look Machine");
        Assert.True(game.PlayerPart("PlayerCanvas/DemolishMode").gameObject.activeSelf);
        Assert.False(game.PlayerPart("PlayerCanvas/BuildMode").gameObject.activeSelf);
        Assert.True(game.PlayerPart("PlayerCanvas/DemolishMode/DemolishText").GetComponent<TextMeshProUGUI>().enabled);
        NetworkObjectReference machine = game.Scene.Machine.GetComponent<NetworkObject>();
        game.Do("press Interaction", "wait 0.1");
        Assert.True(game.Scene.Machine == null);
        Assert.Equal(10, game.GameManager.GetBoltAmmount());

        // A second player's demolish of the same machine arrives after it is gone
        typeof(PlayerBehaviour).GetMethod("DestroyObjectServerRpc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game.Player.GetComponent<PlayerBehaviour>(), new object[] { machine });
        Assert.Equal(10, game.GameManager.GetBoltAmmount());

        game.Do("look Generator", "press Interaction", "wait 0.1");
        Assert.True(game.Scene.Generator == null);
        Assert.Equal(20, game.GameManager.GetBoltAmmount());
    }

    [Fact]
    public void AHoveredSlotDarkensDescribesAndPicksItsBuild()
    {
        var game = TestGame.Hosted().Do("press BuildMode", "wait 0.1", "hover Slot2");
        Assert.Equal(0.7f, TestGame.Get<Image>("Slot2").color.a);
        Assert.Equal("Fabricator", Text("BuildName"));
        game.Do("hover Slot1");
        Assert.Equal(0.5f, TestGame.Get<Image>("Slot2").color.a);
        game.Do("hover Slot2", "press Fire1", "look DropPos");
        Assert.True(game.PlayerPart("Blueprints/FabricatorBlueprint").gameObject.activeSelf);
    }

    [Fact]
    public void ALockedSlotShowsNothingAndCannotBePicked()
    {
        var game = TestGame.Hosted().Do("press BuildMode", "wait 0.1", "mouse 864 309");
        Assert.False(TestGame.Get<Image>("Slot5").enabled);
        Assert.Equal("", Text("BuildName"));
        game.Do("press Fire1", "hover Slot5", "press Fire1");
        Assert.True(game.Player.GetComponent<PlayerBehaviour>().GetIsSelectingBuild());
    }
}
