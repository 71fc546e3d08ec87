/*
 * Sways an object about its z axis with layered Perlin noise, sampled at a phase taken from its
 * world position. With AffectPosition set, it also shifts the object sideways and drives a shader
 * speed value. Objects whose z is above 1 instead zero their sprites' noise strengths and remove
 * this component.
 */
using UnityEngine;

public class SFPlantRotator : MonoBehaviour
{
	public float offset = 0f;
	
	public float strength = 10f;
	public Renderer ren;
	public bool AffectPosition = false;
	float baserot;
	Vector3 basepos;
	float posdif;
	void Start()
	{
		if( transform.position.z > 1f )
		{
			SpriteRenderer[] SSR = GetComponentsInChildren<SpriteRenderer>();
			foreach( SpriteRenderer SR in SSR )
			{
				SR.material.SetFloat( "_NoiseHStr", 0f );
				SR.material.SetFloat( "_NoiseVStr", 0f );
			}
			Destroy( this );
			return;
		}
		
		basepos = transform.localPosition;
		baserot = transform.localEulerAngles.z;
		
		// Offsets the noise phase by world position so neighbouring plants sway out of step, e.g.
		// x=10, y=5, z=0 gives (10+1)/100 = 0.11.
		posdif = ((transform.position.x + (transform.position.y + transform.position.z) / 5f)) / 100f;
		if( !ren )
		{
			ren = GetComponentInChildren<SpriteRenderer>();
		}
	}
	
	void LateUpdate()
	{
		float rot = -0.5f + Mathf.PerlinNoise(Time.time/4f + posdif + offset,0f);
		// A second, faster layer at a quarter of the amplitude, so the combined swing stays
		// roughly within ±0.625 × strength.
		float rotb = (-0.5f + Mathf.PerlinNoise(Time.time/2f + posdif*2f + offset,5f))/4f;
		float finala = (rot + rotb) * strength;
		if( AffectPosition )
		{
			// Rebuilt from the parent-space base each frame so the offset never accumulates; this
			// branch needs a parent.
			transform.position = transform.parent.TransformPoint( basepos ) + new Vector3((finala/50f),0f,0f);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y,finala);
			if( ren )
			{					
				ren.material.SetFloat( "_NoiseSpd", -0.5f + (rot + rotb)/24f );
			}	
		}
		else
		{
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,transform.localEulerAngles.y,baserot+finala);
		}
	}
}
