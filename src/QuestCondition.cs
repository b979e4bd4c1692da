using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the conditions a quest is won or lost by.
/// </summary>
public abstract class QuestCondition : MonoBehaviour
{
    public abstract bool Qualified { get; }

    public UnityEvent OnDone = new UnityEvent();
    public UnityEvent OnFail = new UnityEvent();

    public bool done;
}
