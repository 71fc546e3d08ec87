using UnityEngine;

public class SFLogoDelay : MonoBehaviour
{
    public SFLogo Logo;
    public Camera TempCamera;

    // Use this for initialization
    void Start()
    {
        // After 0.01 s the temporary camera is switched off and the logo shown.
        float logoDelay = 0.01f;
        SFAnimUtils.GetInstance().ExecuteDelayed(() =>
            {
                TempCamera.gameObject.SetActive(false);
                Logo.gameObject.SetActive(true);
            }, logoDelay);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
