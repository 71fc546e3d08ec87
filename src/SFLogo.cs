using UnityEngine;

public class SFLogo : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Moves from the logo scene to the "main" scene.
    /// </summary>
    public void OnLogoFinished()
    {
        Application.LoadLevel("main");
    }
}
