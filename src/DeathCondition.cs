/*
 * Quest condition that completes once every Killable in the setup's monster hierarchy is
 * destroyed. Update waits for setup to expose the monster, collects its Killables once, and then
 * invokes OnDone on every frame while Qualified holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeathCondition : QuestCondition {

    public string targetTag = "Player";
    private GameObject target;
    public MonsterQuestSetup setup;
    public List<Killable> ThingsToDestroy = new List<Killable>();
    private bool started;

    public override bool Qualified
    {
        get
        {
            if (target != null)
            {
                // Find returns null when no entry is non-null, and Unity equality treats destroyed
                // Killables as null, so an empty or fully destroyed list qualifies.
                if (ThingsToDestroy.Find(x => x != null) == null)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private void Start()
    {
        if (setup == null)
            enabled = false;
    }

    private void Update()
    {
        if (!started && setup.monsterObject != null)
        {
            started = true;
            target = setup.monsterObject;

            foreach (Killable k in target.GetComponentsInChildren<Killable>())
            {
                ThingsToDestroy.Add(k);
            }

        }
        else
        {
            if (Qualified)
                OnDone.Invoke();
        }
    }

}
