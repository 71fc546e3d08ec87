/*
 * When a 2D trigger is entered by a collider tagged Player that carries SFPlayer, calls its
 * LoseTrap; all other colliders are ignored.
 */
using UnityEngine;

public class SFTrap : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            SFPlayer player = coll.gameObject.GetComponent<SFPlayer>();

            if (player == null)
            {
                return;
            }

            player.LoseTrap();
        }
    }


}
