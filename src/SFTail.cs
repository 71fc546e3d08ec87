/*
 * Holds two inspector-assigned transform arrays, tail parts and fills.
 */
using UnityEngine;

public class SFTail : MonoBehaviour 
{
	public Transform[] tailParts;
	public Transform[] tailFills;
}
