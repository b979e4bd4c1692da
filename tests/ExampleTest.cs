/*
 * Runs the whole game from Program.Main and checks that the bought monster sits in the Quest scene
 * at (5, 2) with its limb at (6.5, 2), and that $50 is left.
 */
using UnityEngine;
using Xunit;

public class ExampleTest : GameTest
{
    [Fact]
    public void BuildingDraggingAndBuyingSpawnsTheDesignInTheQuestScene()
    {
        Program.Main();
        var quest = UnityEngine.SceneManagement.SceneManager.GetSceneByName("Quest");
        var mind = Object.FindObjectOfType<MonsterMind>();
        Assert.Equal(quest, mind.gameObject.scene);
        Assert.Equal(new Vector3(5, 2, 0), mind.body.transform.position);
        Assert.Equal(new Vector3(6.5f, 2, 0), mind.GetComponentInChildren<Limb>().transform.position);
        Assert.Equal("$50", Object.FindObjectOfType<UserContainer>().txt.text);
    }
}
