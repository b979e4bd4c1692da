/*
 * Converts a MonsterStruct to and from one line of text and back. MonsterToString writes the
 * sections; MonsterFromString splits them and parses each field. Floats use the "R" format with
 * the invariant culture, so they survive a round trip in any locale.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// A monster design as plain text: "x y|part,rotation;...|socket,child,parent;...", or "" for a
/// design with no parts, which the callers read as no monster.
/// </summary>
public static class MonsterSerializer
{
    public static string MonsterToString(MonsterStruct monster)
    {
        // Any design with no parts becomes "", whatever its connections hold.
        if (monster.parts.Length == 0)
            return "";
        string spawnPos = monster.spawnPos.x.ToString("R", CultureInfo.InvariantCulture) + " " +
                          monster.spawnPos.y.ToString("R", CultureInfo.InvariantCulture);
        // A body at 90 degrees, packed to rotation 64, is written as "0,64".
        string parts = string.Join(";", monster.parts.Select(p => p.partNumber + "," + p.rotation));
        string connections = string.Join(";", monster.connections.Select(c =>
            c.socketIndexInParent + "," + c.childPartIndex + "," + c.parentPartIndex));
        return spawnPos + "|" + parts + "|" + connections;
    }

    public static MonsterStruct MonsterFromString(string str)
    {
        // The sections are, in order, spawn position, parts and connections.
        var sections = str.Split('|');
        var spawnPos = sections[0].Split(' ');
        var monster = new MonsterStruct();
        monster.spawnPos = new Vector2(float.Parse(spawnPos[0], CultureInfo.InvariantCulture), float.Parse(spawnPos[1], CultureInfo.InvariantCulture));
        monster.parts = fields(sections[1]).Select(f => new PartStruct { partNumber = ushort.Parse(f[0]), rotation = byte.Parse(f[1]) }).ToArray();
        monster.connections = fields(sections[2]).Select(f => new ConnectionStruct
        {
            socketIndexInParent = byte.Parse(f[0]),
            childPartIndex = ushort.Parse(f[1]),
            parentPartIndex = ushort.Parse(f[2])
        }).ToArray();
        return monster;
    }

    static string[][] fields(string section)
    {
        // Empty entries are dropped, so an empty section yields an empty array instead of one
        // field holding "".
        return section.Split(';').Where(s => s != "").Select(s => s.Split(',')).ToArray();
    }
}

/// <summary>
/// Connections name parts by their index in the parts array.
/// </summary>
public struct MonsterStruct
{
    public PartStruct[] parts;
    public ConnectionStruct[] connections;
    public Vector2 spawnPos;
}

public struct PartStruct
{
    public ushort partNumber;
    // The angle in 256ths of a turn, so a stored rotation is within 0.71 degrees of the original.
    public byte rotation;

    public void packRotation(float degrees)
    {
        // -90 wraps to 270, and 270 / 360 * 256 gives 192. 359.9 gives 255.93, which rounds to
        // 256; % 256 then wraps it to 0.
        rotation = (byte)(Mathf.RoundToInt(Mathf.Repeat(degrees, 360f) / 360f * 256f) % 256);
    }

    public float unpackRotation()
    {
        // 192 unpacks as 192 * 360 / 256 = 270.
        return rotation * 360f / 256f;
    }
}

public struct ConnectionStruct
{
    public byte socketIndexInParent;
    public ushort childPartIndex;
    public ushort parentPartIndex;
}
