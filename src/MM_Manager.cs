/*
 * Coordinates scene transitions and holds shared state through a static instance set in Awake. A
 * transition is SetNextScene followed by LoadAndRemove: the new scene loads additively while the
 * previously loaded one unloads. TransitionDone reaches the transition FSM only when both the
 * loaded and unloaded flags are set. It also keeps the active quest, the selected monster slot,
 * user data and the part catalogue.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MM_Manager : MonoBehaviour {
    public static MM_Manager instance;

    public PlayMakerFSM rootPlaymaker;
    public PlayMakerFSM transitionPlaymaker;

    public UserContainer userContainer;
    public PartCatalogue partCatalogue;

    [HideInInspector]
    public MM_Quest activeQuest;

    public bool clearSaveOnStart = true;

    private string loadScene = "";
    private string removeScene = "";

    private bool loaded, unloaded;

    private int activeMonsterSlot;

    public void Awake()
    {
        instance = this;

        // Deletes every PlayerPrefs key, so any later check that reads PlayerPrefs starts from its
        // defaults.
        if (clearSaveOnStart)
        {
            PlayerPrefs.DeleteAll();
        }
    }

    void Start () {
        SceneManager.sceneLoaded += EventLoaded;
        SceneManager.sceneUnloaded += EventUnLoaded;

        activeQuest = new MM_Quest();
    }
	
	void Update () {
		
	}

    public void SetNextScene(string loadScene)
    {
        this.loadScene = loadScene;
      
    }

    public void LoadAndRemove()
    {
        // Both flags reset first, so this transition's callbacks cannot see values left over from
        // the previous one.
        loaded = false;
        unloaded = false;
        // Loading must come first, because it reads removeScene before RemoveScene overwrites it
        // with the new scene name.
        LoadSelectedScene();
        RemoveScene();
    }

    public void LoadSelectedScene()
    {
        if(loadScene != "")
            SceneManager.LoadSceneAsync(loadScene, LoadSceneMode.Additive);
        else
        {
            // Sent here only when RemoveScene has nothing to unload; otherwise the unload sends it.
            if (removeScene == loadScene || removeScene == "")
                transitionPlaymaker.SendEvent("TransitionDone");
            loaded = true;
        }

    }

    public Scene GetLastLoadedScene()
    {
        return SceneManager.GetSceneByName(loadScene);
    }

    public void SetActiveMonsterSlot(int slotIndex)
    {
        activeMonsterSlot = slotIndex;
    }

    public int GetActiveMonsterSlot()
    {
        return activeMonsterSlot;
    }
    public void RemoveScene()
    {
        // After transitions to A and then B, this unloads A and records B for the next call;
        // nothing is unloaded when removeScene is empty or equals the requested scene.
        if (removeScene != loadScene && removeScene != "")
            SceneManager.UnloadSceneAsync(removeScene);
        else
        {
            //if we don't need to unload the scene immediately just fake it.
            unloaded = true;
        }
        removeScene = loadScene;
    }

    /// <summary>
    /// Runs for every scene load; the new scene is made active so objects created afterwards go
    /// into it.
    /// </summary>
    void EventLoaded(Scene scene, LoadSceneMode mode)
    {
        loaded = true;

        SceneManager.SetActiveScene(scene);

        if (unloaded)
        {
            transitionPlaymaker.SendEvent("TransitionDone");
        }   
    }

    void EventUnLoaded(Scene scene)
    {
        unloaded = true;
        if (loaded)
        {
            transitionPlaymaker.SendEvent("TransitionDone");
        }
    }

    /// <summary>
    /// Returns the index of the highest set bit: mask 8 reaches 0 after four shifts, giving 3. An
    /// empty mask gives -1, and so does a mask with bit 31 set, whose value is negative.
    /// </summary>
    public static int layermask_to_layer(LayerMask layerMask)
    {
        int result = 0;
        int mask = layerMask.value;
        while (mask > 0)
        {
            mask = mask >> 1;
            result++;
        }
        return result-1;
    }
}
