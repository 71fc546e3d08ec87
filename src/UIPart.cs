/*
 * Animates a falling UI particle or coin with simple gravity, using unscaled time so it keeps
 * moving when the time scale is zero. It destroys itself once it drops below the threshold.
 */
using UnityEngine;

public class UIPart : MonoBehaviour 
{
	private Vector2 speed = new Vector2(0f, 0f);
	public float Gravity = 500;
	public RectTransform rekt;
	public bool IsCoin;
	private bool _started = false;
	private float _rot = 0f;

	void Update () 
	{
		// The first frame picks a random launch velocity; coins also get a random tilt, a spin
		// rate and double size.
		if(!_started)
		{
			if(!IsCoin)
				rekt.anchoredPosition = new Vector2(UnityEngine.Random.Range(-400, 400), rekt.anchoredPosition.y);
			_started = true;
			if(!IsCoin)
				speed = new Vector2(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(0, -400));
			else
				speed = new Vector2(UnityEngine.Random.Range(-600, 600), UnityEngine.Random.Range(-200, 600));

			transform.localScale = Vector3.one;

			if(IsCoin)
			{
				transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y, UnityEngine.Random.Range(0, 360));
				_rot = UnityEngine.Random.Range(-100, 100);
				transform.localScale = Vector3.one * 2f;
			}
		}

		// With a Gravity of 500, the vertical speed drops by 500 units every second of real time.
		speed -= new Vector2(0, Time.unscaledDeltaTime * Gravity);

		rekt.position += new Vector3(speed.x, speed.y, 0f) * Time.unscaledDeltaTime;

		transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y, transform.eulerAngles.z + _rot * Time.unscaledDeltaTime);

		if(rekt.anchoredPosition.y < -320)
		{
			Destroy(gameObject);
		}
	}
}
