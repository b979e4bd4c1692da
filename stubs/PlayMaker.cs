// Stand-in for the PlayMaker visual-scripting library (PlayMakerFSM; namespaces HutongGames.PlayMaker and
// HutongGames.PlayMaker.Actions). Not PlayMaker: an FSM component that records the events sent to it.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public readonly List<string> receivedEvents = new List<string>();
    public void SendEvent(string eventName) => receivedEvents.Add(eventName);
}

namespace HutongGames.PlayMaker
{
    public class FsmEvent { }
}

namespace HutongGames.PlayMaker.Actions
{
    public abstract class FsmStateAction { }
}
