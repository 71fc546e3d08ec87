using UnityEngine;

/// <summary>
/// The ad spot of a screen: shows the promotion page when SFAdRotator allows an ad.
/// </summary>
public class SFAdPlacement : MonoBehaviour
{
    void Start()
    {
        if (SFAdRotator.GetInstance().CanShowAd())
        {
            SFAdRotator.GetInstance().ShowAction();
        }
    }
}
