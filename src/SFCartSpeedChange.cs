/*
 * Marker read by SFCart on trigger contact to change speed or binding.
 */
using UnityEngine;

public class SFCartSpeedChange : MonoBehaviour {

	public bool BindCat;
	public float NewSpeed = 100;

}
