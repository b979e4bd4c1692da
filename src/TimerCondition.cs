/*
 * Quest condition that counts timeToComplete down each frame and shows it in TimeText. At zero it
 * settles once: OnDone fires if conditions[0] is qualified, otherwise OnFail.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TimerCondition : QuestCondition
{
    public float timeToComplete = 120f;
    public Text TimeText;
    public List<QuestCondition> conditions = new List<QuestCondition>();
    public override bool Qualified => timeToComplete <= 0f;

    private void Update()
    {
        timeToComplete -= Time.deltaTime;
        TimeText.text = timeToComplete.ToString("0.0") + " s";
        // With an empty conditions list nothing fires and done stays false. Only the first entry
        // is checked, and setting done stops repeat firing.
        if (Qualified && !done && conditions.Count != 0)
        {
            if (conditions[0].Qualified)
            {
                OnDone.Invoke();
            }
            else
            {
                OnFail.Invoke();
            }
            done = true;
        }

    }
}
