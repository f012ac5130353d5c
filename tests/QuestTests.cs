using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class QuestTests
{
    [Fact]
    public void QuestsShowTheirStepsAdvanceAndCompleteOneAfterAnother()
    {
        // The wait lets the first quest and its grid row appear.
        var game = TestGame.Hosted().Do("wait 0.1");
        Canvas panel = game.Scene.GameManager.transform.Find("Canvas").GetComponent<Canvas>();
        Transform questList = GameObject.FindGameObjectWithTag("QuestList").transform;
        string Shown() => TestGame.Get<TextMeshProUGUI>("QuestName").text + ": " + TestGame.Get<TextMeshProUGUI>("QuestDescription").text;
        Assert.True(panel.enabled);
        Assert.Equal(1, questList.childCount);
        Assert.Equal(1, GameObject.FindGameObjectWithTag("QuestGrid").transform.childCount);
        Assert.Equal("First Bolts: Pick up scrap at the spawner", Shown());

        QuestBehaviour quest = questList.GetChild(0).GetComponent<QuestBehaviour>();
        // AdvanceQuestStep takes the current step object, which is always the quest's first child.
        quest.AdvanceQuestStep(quest.transform.GetChild(0).gameObject);
        game.Do("wait 0.1");
        Assert.Equal("First Bolts: Sell it at the Machine", Shown());

        quest.AdvanceQuestStep(quest.transform.GetChild(0).gameObject);
        game.Do("wait 0.1");
        // The finished quest is destroyed, and Unity's == reports it as null.
        Assert.True(quest == null);
        Assert.Equal("Refinery: Build a Fabricator", Shown());

        // The second quest has two steps.
        for (int step = 0; step < 2; step++)
        {
            quest = questList.GetChild(0).GetComponent<QuestBehaviour>();
            quest.AdvanceQuestStep(quest.transform.GetChild(0).gameObject);
            game.Do("wait 0.1");
        }
        // Once the list is empty the panel is hidden, and both finished quests count as completed.
        Assert.Equal(0, questList.childCount);
        Assert.False(panel.enabled);
        Assert.Equal(2, ((List<GameObject>)GameScene.Field(game.Scene.GameManager.GetComponent<QuestManager>(), "questsCompleted")).Count);
    }

    [Fact]
    public void AQuestBehindTheServerCatchesUpEveryStep()
    {
        var game = new TestGame();
        QuestBehaviour first = game.Scene.QuestPrefabs[0].GetComponent<QuestBehaviour>();
        GameObject[] steps = (GameObject[])GameScene.Field(first, "questStepPrefab");
        GameObject[] later = (GameObject[])GameScene.Field(game.Scene.QuestPrefabs[1].GetComponent<QuestBehaviour>(), "questStepPrefab");
        // The first quest gets a third step, borrowed from the second quest, so catching up has to
        // cover more than one step.
        GameScene.Set(first, ("questStepPrefab", new[] { steps[0], steps[1], later[0] }));
        game.Do("click HostBtn", "wait 0.2");

        // As a client one step in hears that the server is at the third step
        QuestBehaviour quest = GameObject.FindGameObjectWithTag("QuestList").transform.GetChild(0).GetComponent<QuestBehaviour>();
        GameObject row = GameObject.FindGameObjectWithTag("QuestGrid").transform.GetChild(0).gameObject;
        game.Scene.GameManager.GetComponent<QuestManager>().SetQuestLabelsClientRpc(row.GetComponent<NetworkObject>(), quest.GetComponent<NetworkObject>(), 3, 0, "First Bolts", "");
        game.Do("wait 0.1");
        Assert.Equal(3, quest.GetCurQuestStep());
        // Catching up removes the skipped steps and leaves only the current one.
        Assert.Equal(1, quest.transform.childCount);
        Assert.Equal("Build a Fabricator", TestGame.Get<TextMeshProUGUI>("QuestDescription").text);

        // A label for a quest that does not sit in the local list yet changes nothing
        game.Scene.GameManager.GetComponent<QuestManager>().SetQuestLabelsClientRpc(row.GetComponent<NetworkObject>(), quest.GetComponent<NetworkObject>(), 1, 1, "Refinery", "");
        // The name set earlier is still shown.
        Assert.Equal("First Bolts", TestGame.Get<TextMeshProUGUI>("QuestName").text);
    }
}
