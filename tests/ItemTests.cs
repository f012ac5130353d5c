using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemTests
{
    static TestGame WithScrapHeld(out GameObject item)
    {
        var game = TestGame.Hosted().Do("wait 3.5", "look Scrap", "press Interaction", "wait 0.1");
        item = TestGame.Named("Scrap").Single(o => o.GetComponent<ObjectBehaviour>().IsHeld());
        return game;
    }

    [Fact]
    public void LookingAtAnItemShowsTheTextAndInteractionCarriesItUntilDropped()
    {
        var game = TestGame.Hosted().Do("wait 1.5", "look Scrap");
        Assert.True(game.PlayerPart("PlayerCanvas/InteractionText").GetComponent<TextMeshProUGUI>().enabled);
        game.Do("press Interaction", "hold W 0.5");
        GameObject item = TestGame.Named("Scrap").First(o => o.GetComponent<ObjectBehaviour>().IsHeld());
        Assert.True(game.Player.GetComponent<PlayerBehaviour>().GetIsHoldingItem());
        Assert.False(item.transform.GetChild(0).GetComponent<BoxCollider>().enabled);
        Assert.Equal(game.PlayerPart("PlayerCameraRoot/ItemHolder").position, item.transform.position);

        game.Do("press Drop", "hold W 0.5");
        Vector3 dropPos = game.PlayerPart("DropPos").position;
        Assert.False(game.Player.GetComponent<PlayerBehaviour>().GetIsHoldingItem());
        Assert.False(item.GetComponent<ObjectBehaviour>().IsHeld());
        Assert.True(item.transform.GetChild(0).GetComponent<BoxCollider>().enabled);
        Assert.Equal(0, item.transform.position.y, 3);
        Assert.True(Vector3.Distance(item.transform.position, dropPos) > 1.4f, "the item stays where it was dropped");
    }

    [Fact]
    public void APoweredMachineBuysTheHeldItemForItsValue()
    {
        var game = WithScrapHeld(out GameObject item).Do("look Generator", "press Interaction", "look Machine", "press Interaction", "wait 0.1");
        Assert.True(item == null);
        Assert.Equal(5, game.GameManager.GetBoltAmmount());
        Assert.Equal("5", game.PlayerPart("PlayerCanvas/BoltCounter").GetComponent<TextMeshProUGUI>().text);
        Assert.False(game.Player.GetComponent<PlayerBehaviour>().GetIsHoldingItem());
    }

    [Fact]
    public void AnUnpoweredMachineRefusesTheItem()
    {
        var game = WithScrapHeld(out GameObject item).Do("look Machine", "press Interaction", "wait 0.1");
        Assert.True(item != null && item.GetComponent<ObjectBehaviour>().IsHeld());
        Assert.Equal(0, game.GameManager.GetBoltAmmount());
        Assert.True(game.Player.GetComponent<PlayerBehaviour>().GetIsHoldingItem());
    }

    [Fact]
    public void TheFabricatorRefinesAnItemAtItsOutput()
    {
        var game = WithScrapHeld(out GameObject item);
        GameObject fabricator = game.Place(game.Scene.MachinePrefabs[1], new Vector3(-3, 0, -2));
        game.Do("look Generator", "press Interaction", "look Fabricator", "press Interaction", "wait 0.1");
        Transform output = fabricator.transform.Find("OutputPos");
        GameObject bar = fabricator.transform.Find("Canvas").Find("ProgressBar").gameObject;
        Assert.True(item == null);
        Assert.True(bar.activeSelf);
        Assert.Equal(2, bar.GetComponent<Slider>().maxValue);
        GameObject copy = output.GetChild(0).gameObject;
        Assert.NotNull(copy.GetComponent<Dissolver>());
        Assert.Same(game.GameManager.GetDissolveMaterial(), copy.GetComponentInChildren<MeshRenderer>().material);

        game.Do("wait 1");
        Assert.True(bar.GetComponent<Slider>().value >= 1);
        game.Do("wait 1.2");
        Assert.False(bar.activeSelf);
        Assert.True(copy == null);
        GameObject alloy = TestGame.Named("Alloy").Single(o => o.GetComponent<NetworkObject>().IsSpawned && Vector3.Distance(o.transform.position, output.position) < 1.5f);
        Assert.False(alloy.GetComponent<ObjectBehaviour>().IsHeld());
    }
}
