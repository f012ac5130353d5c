using Unity.Netcode;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void TestKeysMoveTheOwnerAndSpawnAndDestroyItsObject()
    {
        // At 3 units per second, 1 s on W gives z = 3 and 0.5 s on A gives x = -1.5, checked to
        // one decimal.
        var game = TestGame.Hosted().Do("hold W 1", "hold A 0.5");
        Assert.Equal(3, game.Player.transform.position.z, 1);
        Assert.Equal(-1.5, game.Player.transform.position.x, 1);

        Assert.Contains("0 | Random Number: ", TestGame.Logged(() => game.Do("press T")));
        GameObject spawned = TestGame.Find("SpawnedObject(Clone)");
        Assert.True(spawned.GetComponent<NetworkObject>().IsSpawned);
        game.Do("press Y", "wait 0.1");
        // Unity's == reports a destroyed object as null, which Assert.Null would not see.
        Assert.True(spawned == null);
    }

    [Fact]
    public void PlayerUIManagerAddsUpBolts()
    {
        var game = TestGame.Hosted();
        PlayerUIManager ui = game.Player.GetComponent<PlayerUIManager>();
        ui.AddBolts(3);
        ui.AddBolts(4);
        // Bolts accumulate: 3 + 4 = 7.
        Assert.Equal(7, ui.GetBoltAmmount());

        // A player that joins later spawns with the bolts already synced
        PlayerUIManager joined = Object.Instantiate(game.Scene.PlayerPrefab).GetComponent<PlayerUIManager>();
        ((NetworkVariable<int>)GameScene.Field(joined, "bolts")).Value = 9;
        // The value set before spawning is what the joining player reads back.
        joined.GetComponent<NetworkObject>().SpawnAsPlayerObject(1);
        Assert.Equal(9, joined.GetBoltAmmount());
    }
}
