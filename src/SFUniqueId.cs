using UnityEngine;

/// <summary>
/// Gives its object an id of its own.
/// </summary>
public class SFUniqueId : MonoBehaviour
{
    public string Id;

    void Awake()
    {
        if (string.IsNullOrEmpty(Id))
        {
            Id = System.Guid.NewGuid().ToString();
        }
    }
}
