/*
 * Holds one transform reference set in the inspector and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFLevelEnd : MonoBehaviour
{
    public Transform NextLevelTest;
}
