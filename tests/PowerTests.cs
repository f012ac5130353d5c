using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class PowerTests
{
    /// <summary>
    /// A machine counts as powered only when its energy label and its no-energy sprite are both
    /// hidden.
    /// </summary>
    static bool Powered(GameObject machine) => !machine.transform.Find("Canvas").Find("CurEnergyLabel").gameObject.activeSelf
        && !machine.transform.Find("Canvas").Find("NoEnergy").GetComponent<SpriteRenderer>().enabled;

    static bool HasEnergy(GameObject generator) => generator.transform.Find("Canvas").Find("HasEnergy").GetComponent<SpriteRenderer>().enabled;

    [Fact]
    public void TheGeneratorPowersMachinesInItsRangeAndTurnsOff()
    {
        var game = TestGame.Hosted();
        GameObject far = game.Place(game.Scene.MachinePrefabs[0], new Vector3(20, 0, 0));
        // The 16 by 16 decal shows the generator's range, so a machine at x = 20 lies outside it.
        Assert.Equal(new Vector3(16, 16, 1), game.Scene.Generator.transform.Find("DecalProjector").GetComponent<DecalProjector>().size);
        game.Do("look Generator", "press Interaction", "wait 0.1");
        Assert.True(Powered(game.Scene.Machine));
        Assert.True(HasEnergy(game.Scene.Generator));
        Assert.False(Powered(far));
        // The label reads current over needed energy, and the machine out of range stays at 0 of
        // 5.
        Assert.Equal("0/5", far.transform.Find("Canvas").Find("CurEnergyLabel").GetComponent<TextMeshProUGUI>().text);

        // A second interaction turns the generator off and takes its energy back to 0.
        game.Do("press Interaction", "wait 0.1");
        Assert.False(Powered(game.Scene.Machine));
        Assert.False(HasEnergy(game.Scene.Generator));
        Assert.Equal(0, game.Scene.Machine.GetComponent<MachineBehaviour>().GetCurEnergy());
    }

    [Fact]
    public void TheGeneratorPowersOnlyTheMachinesItsOutputCovers()
    {
        var game = TestGame.Hosted();
        // With three machines in range, the output of 10 covers only two machines that need 5
        // each.
        GameObject second = game.Place(game.Scene.MachinePrefabs[0], new Vector3(-6, 0, 2));
        GameObject third = game.Place(game.Scene.MachinePrefabs[0], new Vector3(-6, 0, 5));
        game.Do("look Generator", "press Interaction", "wait 0.1");
        int powered = (Powered(game.Scene.Machine) ? 1 : 0) + (Powered(second) ? 1 : 0) + (Powered(third) ? 1 : 0);
        Assert.Equal(2, powered);
    }

    [Fact]
    public void TwoGeneratorsKeepToTheirOwnMachinesAndTakeBackWhatTheyGave()
    {
        var game = TestGame.Hosted();
        GameObject cache = game.Place(game.Scene.MachinePrefabs[2], new Vector3(-9, 0, 2));
        GameObject partly = game.Place(game.Scene.MachinePrefabs[0], new Vector3(-3, 0, 8));
        GameObject shared = game.Place(game.Scene.MachinePrefabs[0], new Vector3(-3, 0, -5));
        GameObject far = game.Place(game.Scene.MachinePrefabs[0], new Vector3(-3, 0, -17));
        GeneratorBehaviour other = game.Place(game.Scene.GeneratorPrefabs[0], new Vector3(-3, 0, -12)).GetComponent<GeneratorBehaviour>();
        // The other generator is switched on first, so the shared machine and the far one draw
        // from it.
        other.Interact();
        game.Do("wait 0.1");
        Assert.True(Powered(shared) && Powered(far));

        // The scene's generator gives 5 + 2, the last 3 of its 10 to a machine that needs 5, and nothing to the shared one
        GeneratorBehaviour generator = game.Scene.Generator.GetComponent<GeneratorBehaviour>();
        generator.Interact();
        // The far machine stays powered right after the scene's generator switches on, before any
        // wait.
        Assert.True((bool)GameScene.Field(far.GetComponent<MachineBehaviour>(), "isPowered"));
        game.Do("wait 0.1");
        // 10 - 5 - 2 = 3 is what is left for this machine.
        Assert.Equal(3, partly.GetComponent<MachineBehaviour>().GetCurEnergy());

        // Switching off takes back only what this generator gave, so the shared machine keeps its
        // 5 from the other generator.
        generator.Interact();
        game.Do("wait 0.1");
        Assert.Equal(new[] { 0f, 0f, 0f, 5f }, new[] { game.Scene.Machine, cache, partly, shared }.Select(m => m.GetComponent<MachineBehaviour>().GetCurEnergy()));
        Assert.True(Powered(shared) && Powered(far));
    }
}
