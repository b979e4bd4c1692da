/*
 * Holds the monster being built from parts, derives its cost, health and attack, and saves, loads
 * and spawns monsters by slot. Placed parts form trees through sockets, and only the largest tree
 * rooted at a part without a snapper counts for stats and saving. A saved monster is a
 * MonsterSerializer string, kept in SaveData under the design's hash when persistentSave is set,
 * otherwise in memory. Loading rebuilds builder parts on their sockets; spawning builds in-game
 * prefabs, joins limbs to their parents' bodies and moves the roots into a given scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq; // Fast easy loops
using UnityEngine;
using UnityEngine.SceneManagement;

public class BuilderManager : MonoBehaviour {
    
    /// <summary>
    /// Largest distance, in world units, at which a socket is offered for snapping; a socket
    /// exactly at this distance still counts.
    /// </summary>
    public float snapRange = 2;

    /// <summary>
    /// Set in Awake; with several managers the last one to awake wins.
    /// </summary>
    public static BuilderManager instance;

    /// <summary>
    /// Raised each time currentCost is set, even when the value is unchanged.
    /// </summary>
    public System.Action OnCostUpdated;

    public GameObject monsterTargetTmp;

    /// <summary>
    /// Chooses where monster strings live: SaveData when true, the savedMonsters array when false.
    /// </summary>
    public bool persistentSave = true;

    // Constructors
    private void Awake()
    {
        instance = this;
    }

    // Public properties
    public int currentCost
    {
        get
        {
            return _currentCost;
        }
        // Every set, including the resets in loadMonster and destroyCurrentMonster, notifies
        // OnCostUpdated listeners.
        private set
        {
            _currentCost = value;
            if (OnCostUpdated != null)
                OnCostUpdated();
        }
    }
    /// <summary>
    /// Health and attack change only in RecomputeMonsterStats and the empty-slot reset in
    /// loadMonster; destroyCurrentMonster leaves them as they were.
    /// </summary>
    public int currentHealth { get; private set; }
    public int currentAttack { get; private set; }

    // Public methods
    public void BuyAndPlacePart(BuilderPart newPart)
    {
        // The part is added even when unconnected; it only affects stats once it belongs to the
        // tree chosen by placedPartsFiltered.
        placedParts.Add(newPart);

        RecomputeMonsterStats();
    }

    public BuilderSocket GetClosestSocket(Vector2 fromPosition)
    {
        BuilderSocket closest = null;
        // Starting at snapRange limits the search to sockets in range, and null comes back when
        // none is; with <=, a later socket at the same distance replaces an earlier one.
        float closestDistance = snapRange;
        foreach (var part in placedParts)
        {
            foreach (var socket in part.sockets)
            {
                float distance = Vector2.Distance(fromPosition, socket.transform.position);
                if (distance <= closestDistance)
                {
                    closestDistance = distance;
                    closest = socket;
                }
            }
        }

        return closest;
    }

    public void RecomputeMonsterStats()
    {
        PartCatalogue catalogue = MM_Manager.instance.partCatalogue;
        int cost = 0, health = 0, attack = 0;
        // Parts outside the main tree and catalogue entries marked disabled add nothing; e.g. a
        // body costing 5 holding one arm costing 3 gives a cost of 8.
        foreach (var placed in placedPartsFiltered)
        {
            var entry = catalogue.getEntry(placed.partNumber);
            if (entry.disabled)
                continue;
            cost += entry.buildCost;
            health += entry.HealthStat();
            attack += entry.AttackStat();
        }
        this.currentCost = cost;
        this.currentHealth = health;
        this.currentAttack = attack;
    }

    public static Vector2 getSavedSpawnPos(int slotIndex)
    {
        // Reads the "x;y" string written by saveMonster, with "0;0" as the default; e.g. "1.5;-2"
        // gives (1.5, -2).
        var spawnPos = SaveData.GetString(SaveData.Key.MonsterPlaygroundPos, "0;0", slotIndex.ToString(), true, true);
        var split = spawnPos.Split(';');
        return new Vector2(float.Parse(split[0]), float.Parse(split[1]));
    }

    public BuilderSocket GetClosestEmptySocket(Vector2 fromPosition, BuilderPart dragged)
    {

        BuilderSocket closest = null;
        float closestDistance = snapRange;
        foreach (var part in placedParts)
        {
            // Sockets of the dragged part and of the parts below it are skipped, so the socket
            // graph never gets a loop.
            if (dragged.HoldsPart(part)) continue;
            // Same nearest search as GetClosestSocket, but over each remaining part's
            // EmptySockets.
            foreach (var emptySocket in part.EmptySockets)
            {
                float distance = Vector2.Distance(fromPosition, emptySocket.transform.position);
                if (distance <= closestDistance)
                {
                    closestDistance = distance;
                    closest = emptySocket;
                }
            }
        }
        return closest;
    }

    /// <summary>
    /// Counts a part plus every part reachable through its occupied sockets; a part whose two
    /// occupied sockets each hold a leaf counts 3.
    /// </summary>
    int countPartsRecursive(BuilderPart part)
    {
        int count = 1;
        foreach (var child in part.sockets)
        {
            if (!child.Empty)
                count += countPartsRecursive(child.connectedPart);
        }
        return count;
    }

    /// <summary>
    /// Lazily yields the root, then each subtree depth first in socket order, so a parent always
    /// comes before its children.
    /// </summary>
    IEnumerable<BuilderPart> loopThroughChildParts(BuilderPart root)
    {
        yield return root;
        foreach (var socket in root.sockets)
        {
            if (!socket.Empty)
            {
                foreach (var part in loopThroughChildParts(socket.connectedPart))
                    yield return part;
            }
        }
    }

    /// <summary>
    /// Among parts with no snapper, picks the one with the largest tree; on a tie the earlier
    /// placed part wins, so trees of 3 and 1 parts give the 3-part tree. With no such part the
    /// result is empty, stats become zero and a saved monster has no parts.
    /// </summary>
    public IEnumerable<BuilderPart> placedPartsFiltered
    {
        get
        {
            BuilderPart mainPart = null;
            int mainPartSize = 0;
            foreach (var part in placedParts)
            {
                if (!part.snapper)
                {
                    int tempPartSize = countPartsRecursive(part);
                    if (tempPartSize > mainPartSize)
                    {
                        mainPart = part;
                        mainPartSize = tempPartSize;
                    }
                }
            }
            if (mainPart)
            {
                return loopThroughChildParts(mainPart);
            }
            else
            {
                return new List<BuilderPart>();
            }
        }
    }

    public bool hasMonster(int slot)
    {
        var str = getMonsterString(slot);
        return str != null && str != "";
    }

    public bool hasMonsterAnySlot()
    {
        // Only slots 0 to 4 are checked.
        for (int i = 0; i < 5; i++)
        {
            if (hasMonster(i))
                return true;
        }
        return false;
    }

    public void setEditingSlot(int slot)
    {
        // Loading replaces whatever is currently built.
        loadMonster(slot);
    }

    public void saveMonsterToCurrentSlot(bool storeSpawnPos = true)
    {
        var slot = MM_Manager.instance.GetActiveMonsterSlot();
        saveMonster(slot, storeSpawnPos);
    }

    public void setMonsterString(int monsterSlot, string monsterString)
    {
        if (persistentSave)
        {
            // Templates are stored under the design's full hash, so slots with the same design share
            // one template file.
            string hash = BuilderManager.CalculateHash(monsterString).ToString();
            SaveData.SetString(SaveData.Key.MonsterSlot, hash, monsterSlot.ToString(), false, false);
            SaveData.SetStringFile(SaveData.Key.MonsterTemplate, monsterString, hash, false, false);
        }
        else
        {
            // The in-memory array has 10 slots; an index outside 0 to 9 throws.
            savedMonsters[monsterSlot] = monsterString;
        }
    }

    public string getMonsterString(int monsterSlot)
    {
        if (persistentSave)
        {
            // Two lookups: the slot gives a template hash, and the hash names the template file;
            // both reads pass "" as their default.
            var templateHash = SaveData.GetString(SaveData.Key.MonsterSlot, "", monsterSlot.ToString(), false, false);
            return SaveData.GetStringFile(SaveData.Key.MonsterTemplate, "", templateHash, false, false);
        }
        else
        {
            return savedMonsters[monsterSlot];
        }

        
    }

    public void saveMonster(int monsterSlot, bool storeSpawnPos = true)
    {
        // Serializes only the main tree; its spawn position is the tree root's position.
        var monster = currentMonsterAsStruct();
        var str = MonsterSerializer.MonsterToString(monster);
        if (storeSpawnPos)
        {
            // Written as "x;y" for getSavedSpawnPos; with storeSpawnPos false the slot keeps its
            // earlier spawn position.
            var spawnPos = monster.spawnPos.x + ";" + monster.spawnPos.y;
            SaveData.SetString(SaveData.Key.MonsterPlaygroundPos, spawnPos, monsterSlot.ToString(), true, true);
        }


        setMonsterString(monsterSlot, str);
    }

    public bool loadMonster(int monsterSlot)
    {
        // The builder is cleared first, so loading an empty slot leaves it empty with zeroed
        // stats.
        destroyCurrentMonster();
        if (!hasMonster(monsterSlot))
        {
            currentCost = 0;
            currentHealth = 0;
            currentAttack = 0;
            return false;
        }

        var str = getMonsterString(monsterSlot);
        var monster = MonsterSerializer.MonsterFromString(str);
        var catalogue = MM_Manager.instance.partCatalogue;
        List<GameObject> instantiatedParts = new List<GameObject>();
        foreach (var partStruct in monster.parts)
        {
            var prefab = catalogue.getBuildmodePrefab(partStruct.partNumber);
            float rot = partStruct.unpackRotation();
            // Every part starts at the slot's saved spawn position with its saved z rotation; the
            // connection pass below moves children into place.
            var spawnPos = getSavedSpawnPos(monsterSlot);
            var inst = GameObject.Instantiate(prefab, spawnPos, Quaternion.Euler(0, 0, rot));
            instantiatedParts.Add(inst);

            var builderpart = inst.GetComponent<BuilderPart>();
            placedParts.Add(builderpart);
        }

        // Connections were written in the parents' depth-first order, so each parent is aligned
        // before its children are aligned to its sockets.
        foreach (var conn in monster.connections)
        {
            var child = instantiatedParts[conn.childPartIndex].GetComponent<BuilderPart>();
            var socket = instantiatedParts[conn.parentPartIndex].GetComponent<BuilderPart>().sockets[conn.socketIndexInParent];

            // Shifts the child so its snapper lands on the parent socket; a socket at (2, 1) and
            // snapper at (0.5, 1) move the child by (1.5, 0).
            Vector2 translate = socket.transform.position - child.snapper.position;
            child.transform.position += (Vector3)translate;

            child.connectToSocket(socket);
        }

        RecomputeMonsterStats();

        return true;
    }

    // Spawns a monster in the specified scene. 
    // Will not switch active scene. 
    public MonsterMind spawnIngameMonster(int monsterSlot, Scene inScene, string monsterAutoTargetedTag = "", string layerName = "Monster")
    {
        // Return null if monster doesn't exist
        if (!hasMonster(monsterSlot))
            return null;

        string monsterString = getMonsterString(monsterSlot);
        return spawnIngameMonster(monsterString, inScene, monsterAutoTargetedTag, layerName);
    }

    // Spawns a monster in the specified scene. 
    // Will not switch active scene. 
    public MonsterMind spawnIngameMonster(string monsterString, Scene inScene, string monsterAutoTargetedTag = "", string layerName = "Monster")
    {
        if (monsterString == null || monsterString == "")
            return null;
        var monster = MonsterSerializer.MonsterFromString(monsterString);
        // The struct overload sets no layers, so this one applies layerName afterwards to the
        // mind's object and everything under it.
        var mind = spawnIngameMonster(monster, inScene, monsterAutoTargetedTag);

        // Set layer names
        mind.gameObject.layer = LayerMask.NameToLayer(layerName);
        foreach (var transform in mind.GetComponentsInChildren<Transform>())
            transform.gameObject.layer = LayerMask.NameToLayer(layerName);

        return mind;
    }

    // Spawns a monster in the specified scene. 
    // Will not switch active scene. 
    public MonsterMind spawnIngameMonster(MonsterStruct monster, Scene inScene, string monsterAutoTargetedTag = "")
    {
        var catalogue = MM_Manager.instance.partCatalogue;
        List<GameObject> instantiatedInBuilder = new List<GameObject>();
        List<GameObject> instantiatedInGame = new List<GameObject>();
        // When several parts carry a MonsterMind, the last one found is returned; null if none.
        MonsterMind playerControlTarget = null;
        foreach (var partStruct in monster.parts)
        {
            var prefab = catalogue.getIngamePrefab(partStruct.partNumber);
            // Holds the prefabs themselves, indexed like instantiatedInGame, so socket and pivot
            // markers can be read in prefab space.
            instantiatedInBuilder.Add(prefab);
            float rot = partStruct.unpackRotation();
            var rotation = prefab.transform.rotation * Quaternion.Euler(0, 0, rot);
            // Each part starts at the origin with the prefab's rotation turned by the saved z
            // angle.
            var inst = GameObject.Instantiate(prefab, Vector3.zero, rotation);
            instantiatedInGame.Add(inst);

            var mind = inst.GetComponentInChildren<MonsterMind>();
            if (mind != null)
            {
                playerControlTarget = mind;
                // An empty tag leaves the mind's targeting fields untouched; any other tag makes
                // it target that tag instead of the player.
                if (monsterAutoTargetedTag != "")
                {
                    mind.autoTargetedTag = monsterAutoTargetedTag;
                    mind.usePlayerTarget = false;
                }
            }
        }

        // Loop and place every other part
        foreach (var conn in monster.connections)
        {
            var gameObjChild = instantiatedInBuilder[conn.childPartIndex];
            var gameObjParent = instantiatedInBuilder[conn.parentPartIndex];
            var buildChild = gameObjChild.GetComponent<InfoForBuildMode>();
            var buildParent = gameObjParent.GetComponent<InfoForBuildMode>();
            var buildSocket = buildParent.socketPositions[conn.socketIndexInParent];

            // The socket in the parent prefab's local space, and the child's pivot in the child
            // prefab's local space.
            Vector3 childPos = gameObjParent.transform.InverseTransformPoint(buildSocket.position);
            Vector3 parentPos = gameObjChild.transform.InverseTransformPoint(buildChild.pivotPosition.position);

            var gameInstanceChild = instantiatedInGame[conn.childPartIndex];
            var gameInstanceParent = instantiatedInGame[conn.parentPartIndex];

            // TransformVector turns these local offsets into world offsets with each instance's
            // rotation and scale, ignoring position.
            Vector3 childPosInGame = gameInstanceParent.transform.TransformVector(childPos);
            Vector3 parentPosInGame = gameInstanceChild.transform.TransformVector(parentPos);

            // Puts the child's pivot on the parent's socket; this reads the parent's current
            // position, so the depth-first connection order matters.
            gameInstanceChild.transform.position = gameInstanceParent.transform.position + childPosInGame - parentPosInGame;

            // Attach the limb to the body it sits on
            var limb = gameInstanceChild.GetComponentInChildren<Limb>();
            if (limb)
            {
                // The limb's root joint is tied to the parent's body, and parenting makes the
                // child travel with its parent between scenes.
                limb.root.GetComponent<Joint2D>().connectedBody = gameInstanceParent.GetComponentInChildren<Rigidbody2D>();
                gameInstanceChild.transform.parent = gameInstanceParent.transform;
            }
        }

        foreach (var inst in instantiatedInGame)
        {
            // Move root objects to the target scene
            if (inst.transform.parent == null)
            {
                // Unity moves only root objects between scenes; parented limbs go along with their
                // roots.
                SceneManager.MoveGameObjectToScene(inst, inScene);
            }
        }

        return playerControlTarget;
    }

    // Private
    string[] savedMonsters = new string[10];
    /// <summary>
    /// Every part placed or loaded, including those outside the main tree; cleared by
    /// destroyCurrentMonster.
    /// </summary>
    List<BuilderPart> placedParts = new List<BuilderPart>();
    int _currentCost; // Set to use property

    // Utility methods
    public void destroyCurrentMonster()
    {
        // Destroy takes effect at the end of the frame, but the list is cleared now, so later
        // lookups no longer see these parts.
        foreach (var part in placedParts)
        {
            Destroy(part.gameObject);
        }

        currentCost = 0;
        placedParts.Clear();
    }

    MonsterStruct currentMonsterAsStruct()
    {
        List<PartStruct> parts = new List<PartStruct>();
        List<ConnectionStruct> conns = new List<ConnectionStruct>();
        Vector2 spawnPos = Vector2.zero;
        bool isFirstPart = true;

        // Copied into a list so IndexOf gives stable indices and the tree walk runs once.
        List<BuilderPart> placedPartsFilteredCopy = new List<BuilderPart>(placedPartsFiltered);
        foreach (var part in placedPartsFilteredCopy)
        {
            if (isFirstPart)
            {
                spawnPos = part.transform.position;
                isFirstPart = false;
            }

            PartStruct partStruct = new PartStruct();
            partStruct.partNumber = part.partNumber;
            partStruct.packRotation(part.transform.rotation.eulerAngles.z);

            parts.Add(partStruct);

            for (int i = 0; i < part.sockets.Length; i++)
            {
                // Only occupied sockets become connections; root 0 holding part 1 in socket 2
                // gives parent 0, child 1, socket 2.
                if (part.sockets[i].connectedPart == null) continue;
                var cs = new ConnectionStruct();
                cs.socketIndexInParent = (byte)i;
                cs.childPartIndex = (ushort) placedPartsFilteredCopy.IndexOf(part.sockets[i].connectedPart);
                cs.parentPartIndex = (ushort) placedPartsFilteredCopy.IndexOf(part);
                conns.Add(cs);
            }
        }
        var monsterStruct = new MonsterStruct();
        monsterStruct.parts = parts.ToArray();
        monsterStruct.connections = conns.ToArray();
        monsterStruct.spawnPos = spawnPos;

        return monsterStruct;
    }

    // Used as the save key of a monster template
    static ulong CalculateHash(string text)
    {
        // Adds each character code, then multiplies; in the default unchecked context ulong
        // overflow wraps instead of throwing, and equal strings always give the same key.
        ulong hashedValue = 3074457345618258791ul;
        for (int i = 0; i < text.Length; i++)
        {
            hashedValue += text[i];
            hashedValue *= 3074457345618258799ul;
        }
        return hashedValue;
    }
}
