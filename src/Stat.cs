/*
 * Serializable stat entry: a per-level value array tagged with the StatType that the towers'
 * SetStats switch on.
 */
using UnityEngine;

[System.Serializable]
public class Stat
{
    public string name;
    public float[] values;
    public StatType type;
    public bool showPlayer;
}
