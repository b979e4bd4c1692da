/*
 * Quest data holder with display texts, target scene, reward, id, side quests and a completion
 * flag set from outside. CopyQuest takes the texts, scene, reward and id from another quest. It
 * leaves sideQuests and conditionFulfilled unchanged, so the copy keeps its own completion state.
 */
using System.Collections.Generic;
using UnityEngine;

public class MM_Quest : MonoBehaviour {
    public string QuestName = "Quest";
    [TextArea] public string QuestDescription = "Kill all the monsters and earn ";
    [TextArea] public string VictoryText = "wow amazing";
    [TextArea] public string FailText = "Fail";
    public string scene = "WorldPuzzle 1";
    public int reward = 100;

    public List<MM_Quest> sideQuests = new List<MM_Quest>();
    
    public int id;

    public bool conditionFulfilled = false;

	
	void Start () {
		
	}

  
	void Update () {
	
	}

    public bool Completed()
    {
        if (conditionFulfilled == true)
            return true;

        return false;
    }

    public string GetQuestDescription()
    {
        return QuestDescription;
    }

    public string GetQuestVictoryDescription()
    {
        return VictoryText;
    }

    public void CopyQuest(MM_Quest quest)
    {
        QuestName = quest.QuestName;
        QuestDescription = quest.QuestDescription;
        VictoryText = quest.VictoryText;
        FailText = quest.FailText;
        scene = quest.scene;
        reward = quest.reward;
        id = quest.id;

    }
}
