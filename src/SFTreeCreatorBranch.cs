/*
 * Connector transforms where SFTreeCreator attaches sub-branches; the leaf goes on index 0.
 */
using UnityEngine;

public class SFTreeCreatorBranch : MonoBehaviour 
{
    public Transform[] Branches;
}
