/*
 * Connector points SFTreeCreator uses: the next piece's mount and branch slots.
 */
using UnityEngine;

public class SFTreeCreatorTrunk : MonoBehaviour
{
    public Transform AttachPoint;
    public Transform[] Branches;
}
