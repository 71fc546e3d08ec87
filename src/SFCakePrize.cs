/*
 * Holds one cake prize: item type, amount awarded and draw weight.
 */
using UnityEngine;

public class SFCakePrize : MonoBehaviour
{
    public SFItemType PrizeItem;
    public int Quantity = 1;
    public float ChanceMultiplier = 1f;
	// Use this for initialization
	void Start ()
    {
	
	}
}
