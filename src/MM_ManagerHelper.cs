/*
 * Public one-argument methods that forward scene choice, root FSM events, quest completion and
 * currency grants to the MM_Manager instance.
 */
using UnityEngine;

public class MM_ManagerHelper : MonoBehaviour {
    public void SetNextScene(string scene)
    {
        MM_Manager.instance.SetNextScene(scene);
    }

    public void SetEvent(string eventName)
    {
        MM_Manager.instance.rootPlaymaker.SendEvent(eventName);
    }

    public void SetQuestDone(bool completed)
    {
        MM_Manager.instance.activeQuest.conditionFulfilled = completed;
      
        // Completion pays the accumulated reward, including amounts added by AddQuestRewardMoney,
        // and each call with true pays it again.
        if(completed)
            MM_Manager.instance.userContainer.RecieveCurrency(MM_Manager.instance.activeQuest.reward);
    }

    public void AddQuestRewardMoney(int amount)
    {
        MM_Manager.instance.activeQuest.reward += amount;
    }

    public void GiveMeMoney(int amount)
    {
        MM_Manager.instance.userContainer.RecieveCurrency(amount);
    }

}
