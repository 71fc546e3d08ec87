using UnityEngine;

/// <summary>
/// This script holds statistics about the player in the current level
/// </summary>
public class SFLevelStats : MonoBehaviour 
{
    /// <summary>
    /// The amount of grabs used by the player
    /// </summary>
    public int LevelGrabs;
}
