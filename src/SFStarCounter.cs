/*
 * Shows stars earned in the current world against three per level, e.g. 7/12 for four levels.
 */
using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;

public class SFStarCounter : MonoBehaviour
{
    public Text StarsText;

    public void Start()
    {
        var world = SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld];

        int totalStars = world.Levels.Length * 3;

        StarsText.text = world.GetNumStars() + "/" + totalStars;
    }
}
