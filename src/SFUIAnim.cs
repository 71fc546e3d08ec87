/*
 * Drives looping decorative motion on a UI object. Each animation whose flag is set runs as its
 * own coroutine, started whenever the component is enabled, and each first waits Delay seconds.
 * The rotate, breath and hover loops follow a sine of real time since startup, while the scale
 * loop pulses in short bursts separated by Period seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class SFUIAnim : MonoBehaviour 
{
	public bool ScaleAnim		= false;
	public bool RotateAnim 		= false;
	public bool BreathAnim 		= false;
	public bool HoverAnim 		= false;

	public float ScaleAmount 	= 0.1f;
	public float BreathAmount 	= 0.2f;
	public float RotateAmount 	= 3f;
	public float HoverAmount 	= 0.5f;

	public float Speed 			= 1f;
	public float Period 		= 1f;
	public float Delay			= 0f;

	/// <summary>
	/// Position captured in Start; the hover loop offsets from this fixed point instead of adding
	/// to the current position each frame.
	/// </summary>
	private Vector3 _startPos;

	public void OnEnable() 
	{
		if(ScaleAnim)
		{
			StartCoroutine(PlayScaleAnim());
		}

		if(RotateAnim)
		{
			StartCoroutine(PlayRotateAnim());
		}

		if(BreathAnim)
		{
			StartCoroutine(PlayBreathAnim());
		}

		if(HoverAnim)
		{
			StartCoroutine(PlayHoverAnim());
		}
	}

	public void Start()
	{
		_startPos = transform.position;
	}

	private IEnumerator PlayScaleAnim()
	{
		yield return SFAnimUtils.WaitForSeconds(Delay);

		Vector2 startScale = transform.localScale;
		while(true)
		{
			Action<float> func = (t) => 
			{
				// Lerp clamps t to 0..1, so the added scale stays between 0 and ScaleAmount on top
				// of the captured base scale.
				float sc = Mathf.Lerp(0f, ScaleAmount, t);
				transform.localScale = new Vector3(startScale.x + sc, startScale.y + sc, 1f);
			};
			yield return SFAnimUtils.Interpolate(0.1f, func, false);
			yield return SFAnimUtils.Interpolate(0.05f, func, true);
			yield return SFAnimUtils.WaitForSeconds(Period);
		}
	}

	private IEnumerator PlayRotateAnim()
	{
		yield return SFAnimUtils.WaitForSeconds(Delay);

		while(true)
		{
			// Swings between -RotateAmount and +RotateAmount degrees; with Speed 1, one full swing
			// takes about 6.3 seconds.
			transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Sin(Speed * Time.realtimeSinceStartup) * RotateAmount);
			yield return null;
		}
	}

	private IEnumerator PlayBreathAnim()
	{
		yield return SFAnimUtils.WaitForSeconds(Delay);

		while(true)
		{
			float sc = 1 + Mathf.Sin(Speed * Time.realtimeSinceStartup) * BreathAmount;
			transform.localScale = new Vector3(sc, sc, 1f);
			yield return null;
		}
	}

	private IEnumerator PlayHoverAnim()
	{
		yield return SFAnimUtils.WaitForSeconds(Delay);

		while(true)
		{
			float hover = Mathf.Sin(Speed * Time.realtimeSinceStartup) * HoverAmount;
			yield return null;
			transform.position = _startPos + new Vector3(0f, hover, 0f);
		}
	}
}
