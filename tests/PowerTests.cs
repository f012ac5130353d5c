using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class PowerTests
{
    static bool Powered(GameObject machine) => !machine.transform.Find("Canvas").Find("CurEnergyLabel").gameObject.activeSelf
        && !machine.transform.Find("Canvas").Find("NoEnergy").GetComponent<SpriteRenderer>().enabled;

    static bool HasEnergy(GameObject generator) => generator.transform.Find("Canvas").Find("HasEnergy").GetComponent<SpriteRenderer>().enabled;

    [Fact]
    public void TheGeneratorPowersMachinesInItsRangeAndTurnsOff()
    {
        var game = TestGame.Hosted();
        GameObject far = game.Place(game.Scene.MachinePrefabs[0], new Vector3(20, 0, 0));
        Assert.Equal(new Vector3(16, 16, 1), game.Scene.Generator.transform.Find("DecalProjector").GetComponent<DecalProjector>().size);
        game.Do("look Generator", "press Interaction", "wait 0.1");
        Assert.True(Powered(game.Scene.Machine));
        Assert.True(HasEnergy(game.Scene.Generator));
        Assert.False(Powered(far));
        Assert.Equal("0/5", far.transform.Find("Canvas").Find("CurEnergyLabel").GetComponent<TextMeshProUGUI>().text);

        game.Do("press Interaction", "wait 0.1");
        Assert.False(Powered(game.Scene.Machine));
        Assert.False(HasEnergy(game.Scene.Generator));
        Assert.Equal(0, game.Scene.Machine.GetComponent<MachineBehaviour>().GetCurEnergy());
    }

    [Fact]
    public void TheGeneratorPowersOnlyTheMachinesItsOutputCovers()
    {
        var game = TestGame.Hosted();
        GameObject second = game.Place(game.Scene.MachinePrefabs[0], new Vector3(-6, 0, 2));
        GameObject third = game.Place(game.Scene.MachinePrefabs[0], new Vector3(-6, 0, 5));
        game.Do("look Generator", "press Interaction", "wait 0.1");
        int powered = (Powered(game.Scene.Machine) ? 1 : 0) + (Powered(second) ? 1 : 0) + (Powered(third) ? 1 : 0);
        Assert.Equal(2, powered);
    }
}
