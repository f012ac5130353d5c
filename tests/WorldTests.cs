using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Any item within 2 units of the spawner counts as one of its drops.
    /// </summary>
    static GameObject[] SpawnedItems(GameObject spawner) => Engine.SceneObjects
        .Where(o => o.GetComponent<ObjectBehaviour>() != null && Vector3.Distance(o.transform.position, spawner.transform.position) < 2).ToArray();

    [Fact]
    public void TheSpawnerDropsItemsOnTheGroundUpToItsLimitAndAgainWhenOneIsTaken()
    {
        // Nothing has dropped after 0.8 s. By 4.8 s the spawner has reached its limit of three.
        var game = TestGame.Hosted().Do("wait 0.8");
        Assert.Empty(SpawnedItems(game.Scene.Spawner));
        game.Do("wait 4");
        GameObject[] items = SpawnedItems(game.Scene.Spawner);
        Assert.Equal(3, items.Length);
        // Items rest on the ground at y = 0, to three decimals.
        Assert.All(items, item => Assert.Equal(0, item.transform.position.y, 3));

        // Taking one item frees a slot, which is filled again within the next 1.5 s.
        game.GameManager.DespawnObject(items[0].GetComponent<NetworkObject>());
        game.Do("wait 0.5");
        Assert.Equal(2, SpawnedItems(game.Scene.Spawner).Length);
        game.Do("wait 1");
        Assert.Equal(3, SpawnedItems(game.Scene.Spawner).Length);
    }

    [Fact]
    public void TheSpawnerChoosesByPriorityAndNeedsGroundBelow()
    {
        var game = new TestGame();
        // With id 0 at priority 0 and id 1 at priority 1, all three drops come out as id 1.
        GameScene.Set(game.Scene.Spawner.GetComponent<SpawnerBehaviour>(), ("spawnObjectStruct", new[] {
            new SpawnObjectStruct { objectId = 0, priority = 0 }, new SpawnObjectStruct { objectId = 1, priority = 1 } }));
        game.Do("click HostBtn", "wait 4");
        Assert.Equal(3, SpawnedItems(game.Scene.Spawner).Count(item => item.GetComponent<ObjectBehaviour>().GetId() == 1));

        game = new TestGame();
        // At x = 200 there is no ground below the spawner, so it drops nothing.
        game.Scene.Spawner.transform.position = new Vector3(200, 0, 0);
        game.Do("click HostBtn", "wait 3");
        Assert.Empty(SpawnedItems(game.Scene.Spawner));
    }

    [Fact]
    public void AClusterPollutesUntilItsItemsAreGoneThenSinksAndIsRemoved()
    {
        var game = TestGame.Hosted();
        GameObject cluster = game.Scene.Cluster;
        // Each spawn point holds its item as its first child.
        GameObject[] items = Enumerable.Range(1, 3).Select(i => cluster.transform.Find("SpawnPoint" + i).GetChild(0).gameObject).ToArray();
        Assert.All(items, item => Assert.True(item.GetComponent<NetworkObject>().IsSpawned));
        ParticleSystem cloud = cluster.transform.Find("PollutionCloudParticle").GetComponent<ParticleSystem>();
        Assert.True(cloud.isPlaying);
        Assert.Equal(10, cloud.shape.radius);
        Assert.True(cluster.GetComponent<BoxCollider>().enabled);
        Assert.Equal(new Vector3(20, 20, 1), cluster.GetComponentInChildren<DecalProjector>().size);

        Camera camera = game.PlayerPart("PlayerCameraRoot").GetComponent<Camera>();
        // Walking into the cluster narrows the field of view to 50, and walking back out restores
        // 60.
        game.Do("hold W 3.5");
        Assert.Equal(50, camera.fieldOfView);
        game.Do("hold S 2");
        Assert.Equal(60, camera.fieldOfView);

        // Once every item is gone, the cloud stops looping, dust plays, the cluster sinks, its
        // volume fades, and within 5 s it is removed.
        foreach (GameObject item in items) game.GameManager.DespawnObject(item.GetComponent<NetworkObject>());
        game.Do("wait 1");
        Assert.True(cluster.transform.Find("CrumblingDustParticle").GetComponent<ParticleSystem>().isPlaying);
        Assert.False(cloud.main.loop);
        Assert.True(cluster.transform.position.y < 0);
        Assert.True(cluster.GetComponent<Volume>().weight < 1);
        game.Do("wait 5");
        Assert.True(cluster == null);
    }

    /// <summary>
    /// Earns 15 bolts, opens build mode, picks the slot under screen point 729, 444, then places
    /// the build where the player looks.
    /// </summary>
    static TestGame WithDeactivatorBuiltAt(string place)
    {
        var game = TestGame.Hosted();
        game.GiveBolts(15);
        return game.Do("press BuildMode", "wait 0.1", "mouse 729 444", "press Fire1", "look " + place, "press Fire1", "wait 0.1");
    }

    [Fact]
    public void ADeactivatorDefusesTheHazardAndUnlocksItsBuild()
    {
        var game = WithDeactivatorBuiltAt("Defusable");
        GameObject deactivator = TestGame.Named("Deactivator(").Single();
        Transform ring = deactivator.transform.Find("model").Find("planet-ring");
        DefusableBehaviour defusable = game.Scene.Defusable.GetComponent<DefusableBehaviour>();
        game.Do("wait 1");
        // Health falls from its starting 8 while the deactivator works, and the health bar follows
        // it.
        Assert.InRange(defusable.GetHealth(), 3, 5);
        Assert.Equal(defusable.GetHealth(), TestGame.Get<Slider>("HealthBar").value, 0.1);
        // The ring spins while the deactivator works.
        Assert.NotEqual(0, ring.localEulerAngles.y);

        // By 2.2 s the hazard is defused: status turns OFF in red, slot 4 unlocks, the core and
        // sparks stop, the glow and the deactivator are removed.
        game.Do("wait 1.2");
        TextMeshProUGUI status = TestGame.Get<TextMeshProUGUI>("Status");
        Assert.Equal(("OFF", Color.red), (status.text, status.color));
        Assert.True(game.GameManager.GetSlotUnlocked(4));
        Assert.False((bool)GameScene.Field(TestGame.Get<ObjectRotator>("Core"), "canRotate"));
        ParticleSystem sparks = TestGame.Get<ParticleSystem>("Sparks");
        Assert.False(sparks.isPlaying || sparks.main.loop);
        Assert.Null(TestGame.Find("Glow"));
        Assert.True(deactivator == null);
        Assert.Equal("New build unlocked: Bolt Cache", TestGame.Get<TextMeshProUGUI>("SplashLabel").text);

        // The pointer at 864, 309 hovers the newly unlocked slot.
        game.Do("press BuildMode", "wait 0.1", "mouse 864 309");
        Assert.Equal("Bolt Cache", TestGame.Get<TextMeshProUGUI>("BuildName").text);
        game.Do("wait 1");
        // Partway through, the splash's mask softness is still animating.
        Assert.InRange(TestGame.Get<RectMask2D>("UnlockSplash(Clone)").softness.x, 17, 19);
        game.Do("wait 3");
        Assert.Null(TestGame.Find("UnlockSplash(Clone)"));
    }

    [Fact]
    public void ADeactivatorWithNothingInRangeStaysIdle()
    {
        // With nothing in range, the deactivator stays in place and the hazard keeps its full 8
        // health.
        var game = WithDeactivatorBuiltAt("DropPos").Do("wait 3");
        Assert.NotNull(TestGame.Named("Deactivator(").Single());
        Assert.Equal(8, game.Scene.Defusable.GetComponent<DefusableBehaviour>().GetHealth());
        Assert.Equal("ON", TestGame.Get<TextMeshProUGUI>("Status").text);
    }
}
