/*
 * Plays a given clip once through the assigned audio source.
 */
using UnityEngine;

public class SFPlaySound : MonoBehaviour
{
	public AudioSource aud;	
	void PlaySound( AudioClip clip )
	{
		aud.PlayOneShot( clip );
	}
}
