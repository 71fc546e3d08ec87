using UnityEngine;

/// <summary>
/// This script implements the main menu
/// </summary>
public class SFMainMenu : MonoBehaviour 
{
	/// <summary>
	/// Called on first frame
	/// </summary>
	void Start () 
    {
		
	}

    /// <summary>
    /// Called every frame
    /// </summary>
	void Update () 
    {
	
	}
}
