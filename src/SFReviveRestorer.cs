/*
 * Records the object's starting position and rotation in Start; Restore resets an attached SFCart,
 * if there is one, and puts the transform back at that pose.
 */
using UnityEngine;

public class SFReviveRestorer : MonoBehaviour
{
    private Vector3 _startPos;
    private Quaternion _startRot;

	// Use this for initialization
	void Start ()
	{
	    _startPos = transform.position;
        _startRot = transform.rotation;
	}
	
    public void Restore()
    {
        SFCart controller = GetComponent<SFCart>();
        if (controller != null)
        {
            controller.Reset();
        }

        transform.position = _startPos;
        transform.rotation = _startRot;
    }

}
