using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds a monster from a body and an arm, buys it into slot 0 and lets a quest scene spawn it.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.Reset(null, typeof(BuilderManager).Assembly);
        EngineHost.AddScene("Quest", () =>
        {
            var setup = new GameObject("Quest setup").AddComponent<MonsterQuestSetup>();
            setup.transform.position = new Vector3(5, 2, 0);
        });

        var scene = BuilderScene.Create(startMoney: 100);
        EngineHost.Step();

        var body = scene.Place(0, new Vector2(0, 0));
        var arm = scene.Place(1, new Vector2(3, -2));
        EngineHost.Step();
        Console.WriteLine("Placed body and arm: cost " + scene.costText.text);

        // The arm's snapper goes onto the body's socket; the drag moves the arm by the pointer's travel.
        Vector2 offset = body.sockets[0].transform.position - arm.snapper.position;
        scene.Drag(arm.transform.position, (Vector2)arm.transform.position + offset);
        Console.WriteLine("Arm dragged onto the body: cost " + scene.builder.currentCost + ", health " +
                          scene.builder.currentHealth + ", attack " + scene.builder.currentAttack);

        scene.buyButton.BuyIfPossible();
        EngineHost.Step();
        Console.WriteLine("Bought into slot 0; coins left: " + scene.user.txt.text);

        scene.manager.SetNextScene("Quest");
        scene.manager.LoadAndRemove();
        EngineHost.Step(10);

        var quest = SceneManager.GetSceneByName("Quest");
        foreach (var root in quest.GetRootGameObjects())
        {
            if (root.GetComponent<MonsterMind>() == null)
                continue;
            Console.WriteLine("Spawned in scene " + quest.name + ":");
            foreach (var part in root.GetComponentsInChildren<InfoForBuildMode>())
                Console.WriteLine("  " + part.name + " at " + part.transform.position);
        }
    }
}
