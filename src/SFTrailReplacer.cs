using UnityEngine;

/// <summary>
/// Pairs a trail's token type with the model shown when that trail is unlocked.
/// </summary>
public class SFTrailReplacer : MonoBehaviour
{
    public SFItemType TrailType;
    public GameObject TrailPrefab;
}
