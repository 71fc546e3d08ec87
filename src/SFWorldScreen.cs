/*
 * Builds the world selection screen by cloning one panel per world from a hidden template, then
 * fades the screen in. The back button or Escape fades out and loads the main scene, and only the
 * first press counts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SFWorldScreen : MonoBehaviour 
{
	public SFWorldPanel WorldPanelTemplate;
    public RawImage Fader;
    private bool _leaving;

	void Start ()
	{
		SFAudioHelper.GetInstance().ChangeMusic(SFAudioHelper.GetInstance().WorldSelectionMusic);
		SFWorld.CurrentLevel = -1;

		var worlds = SFShopManager.GetInstance().Worlds;

		// The first world is unlocked on every visit, so at least one world is always playable.
		worlds[0].Locked = false;

		foreach(var world in worlds)
		{
			var wp = Instantiate(WorldPanelTemplate.gameObject).GetComponent<SFWorldPanel>();
			wp.transform.SetParent(WorldPanelTemplate.transform.parent, false);
			// After SetParent the clone is the last child, and childCount - 2 moves it just before
			// the previous last sibling. With 3 children it goes to index 1, so the clones keep
			// world order ahead of that sibling.
			wp.transform.SetSiblingIndex(WorldPanelTemplate.transform.parent.childCount - 2);
			wp.SetWorld(world);
		}

		WorldPanelTemplate.gameObject.SetActive(false);
        SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.GetInstance().FadeScreenInOut(Fader, true, null, 0.5f));
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonClicked(null);
		}
	}
    
    public void OnBackButtonClicked(Button button)
    {
        // Only the first back press leaves the screen.
        if(_leaving)
        {
            return;
        }
        _leaving = true;
        if(button != null)
        {
            button.interactable = false;
        }
        StartCoroutine(Exit());
    }
    
    private IEnumerator Exit()
    {
        yield return SFAnimUtils.GetInstance().FadeScreenInOut(Fader, false, null, 0.5f);
        SFLevelLoader.Instance.LoadLevel("main");
    }
}
