/*
 * Keeps one persistent instance that lists, writes, deletes and reloads save folders. Each save
 * folder holds generationSettings.txt and nodes.txt. Loading restores the settings first,
 * regenerates the tree through RTM, waits for it to finish, and only then applies the node data,
 * because the level node list comes from that generation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using Random = UnityEngine.Random;

public class SaveLoadScript : MonoBehaviour
{
    public static SaveLoadScript instance;
    public string savePath = "Saves/";
    [HideInInspector] string _pathToSave;

    public List<string> saves;
    public LevelNodeMap map;
    public RecursiveTreeMaster RTM;
    public RTSettings RTSettings;
    public bool safeToSave;
    public bool loading;

    [SerializeField] bool _startPathFromProjectFiles = true;

    /// <summary>
    /// Rebuilds _pathToSave from savePath, either under Application.persistentDataPath or relative
    /// to the working directory. A slash is appended, then one is removed if savePath already ends
    /// with one, so "Saves/" and "Saves" both give "Saves/".
    /// </summary>
    bool StartPathFromProjectFiles
    {
        get => _startPathFromProjectFiles;
        set
        {
            if (_startPathFromProjectFiles)
                _pathToSave = Application.persistentDataPath + "/" + savePath + "/";

            else if (!_startPathFromProjectFiles)
                _pathToSave = savePath + "/";

            if (savePath.EndsWith("/"))
            {
                _pathToSave = _pathToSave.Remove(_pathToSave.Length - 1);
            }

            _startPathFromProjectFiles = value;
        }
    }

    private void Awake()
    {
        // The first instance survives scene loads and becomes the shared instance, and any later
        // copy destroys its own GameObject.
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }

        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Assigning the property to itself only runs the setter, so the path exists before
        // LoadSaves uses it.
        if (_pathToSave == null)
            StartPathFromProjectFiles = StartPathFromProjectFiles;

        LoadSaves();
    }

    void LoadSaves()
    {
        saves.Clear();
        if (!Directory.Exists(_pathToSave))
        {
            Directory.CreateDirectory(_pathToSave);
        }

        var directories = Directory.GetDirectories(_pathToSave);

        foreach (var directory in directories)
        {
            // GetDirectories returns paths that start with the base path, so cutting its length
            // leaves just the save name, e.g. "Saves/slot1" becomes "slot1".
            saves.Add(directory.Remove(0, _pathToSave.Length));
        }

    }

    public void DeleteSave(string fileName)
    {
        // A save is normally a folder and is deleted recursively; otherwise a file of that name is
        // deleted.
        if (Directory.Exists(_pathToSave + fileName))
            Directory.Delete(_pathToSave + fileName, true);
        else
            File.Delete(_pathToSave + fileName);
        LoadSaves();
    }

    public void Save(string fileName)
    {
        string path = _pathToSave + fileName;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // Seed, iterations, merge distance and hideNodes are written one per line, in the order
        // Load reads them back.
        using (var sw = File.CreateText(path + "/generationSettings.txt"))
        {
            sw.WriteLine(RTSettings.seed);
            sw.WriteLine(RTSettings.recursiveIterations);
            sw.WriteLine(RTSettings.mergeDistance);

            sw.WriteLine(map.hideNodes);
        }

        //and save NODES
        using (var sw = File.CreateText(path + "/nodes.txt"))
        {
            sw.WriteLine(map.startingNodeID);

            for (int i = 0 ; i < map.levelNodes.Count ; i++)
            {

                // One line per level node, in list order; Load assigns these back by index.
                sw.WriteLine(map.levelNodes[i].indexMovedTo);
            }
        }

        LoadSaves();
    }
    public IEnumerator Load(string fileName)
    {
        loading = true;

        string path = _pathToSave + fileName;

        //load GENERATION settings
        if (File.Exists(path + "/generationSettings.txt"))
        {
            using (var sr = new StreamReader(path + "/generationSettings.txt"))
            {
                string seed = sr.ReadLine();
                RTSettings.seed = seed;

                int iterations;
                // Each line is parsed on its own, and a missing or unparsable line leaves the
                // current value unchanged.
                if (int.TryParse(sr.ReadLine(), out iterations))
                    RTSettings.recursiveIterations = iterations;

                float mergeDist;
                if (float.TryParse(sr.ReadLine(), out mergeDist))
                    RTSettings.mergeDistance = mergeDist;

                bool hideNodes;
                if (bool.TryParse(sr.ReadLine(), out hideNodes))
                    map.hideNodes = hideNodes;
            }
        }

        //generate with that seed and settings
        yield return StartCoroutine(RTM.GenerateRecursiveTree(false, true));

        //wait until finished generating
        yield return new WaitUntil(() => !RTM.generating);


        //load NODES
        if (File.Exists(path + "/nodes.txt"))
        {
            // This runs only after generation, since the number of lines read depends on how many
            // level nodes that generation created.
            using (var sr = new StreamReader(path + "/nodes.txt"))
            {
                int startingNodeID;
                if (int.TryParse(sr.ReadLine(), out startingNodeID))
                    map.startingNodeID = startingNodeID;

                for (int i = 0 ; i < map.levelNodes.Count ; i++)
                {
                    int indexMovedTo;
                    if (int.TryParse(sr.ReadLine(), out indexMovedTo))
                        map.levelNodes[i].indexMovedTo = indexMovedTo;
                }

                map.LoadMap();
            }
        }
    }

    /// <summary>
    /// Recomputes the save path whenever the component is edited in the inspector.
    /// </summary>
    private void OnValidate()
    {
        StartPathFromProjectFiles = StartPathFromProjectFiles;
    }
}

[Serializable]
class LevelNodeMapData
{
}

[Serializable]
class LevelNodesData
{
}
