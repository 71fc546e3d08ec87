/*
 * Ramps aud's volume over half a second on Start, then runs the same ramp with the reverse flag
 * when FadeOut is called.
 */
using UnityEngine;

public class SFMusicFader : MonoBehaviour 
{
	public AudioSource aud;
	// Use this for initialization
	public void Start () 
	{
		StartCoroutine(SFAnimUtils.Interpolate(0.5f, (t) => aud.volume = t, false));
	}
	
	public void FadeOut()
	{
		StartCoroutine(SFAnimUtils.Interpolate(0.5f, (t) => aud.volume = t, true));
	}
}
