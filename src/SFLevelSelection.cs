using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class handles the level selection screen
/// </summary>
public class SFLevelSelection : MonoBehaviour
{
    /// <summary>
    /// The prefab of the selection button
    /// </summary>
    public SFLevelButton LevelButton;

    /// <summary>
    /// The prefab for the connector between levels
    /// </summary>
    public Transform LevelConnector;

    /// <summary>
    /// The index of this world
    /// </summary>
    public int WorldIndex;

    /// <summary>
    /// The dummy objects that show where to place the level buttons
    /// </summary>
    public Transform[] LevelDummies;

    /// <summary>
    /// The background of this level selection screen
    /// </summary>
    public Transform Bg;

    /// <summary>
    /// An array of all the created levels
    /// </summary>
    SFLevelButton[] _levels;

    /// <summary>
    /// The SF World corresponding to this level selection screen
    /// </summary>
    SFWorld _world;

    /// <summary>
    /// A reference to the world scroll rect
    /// </summary>
    ScrollRect _scrollRect;

    /// <summary>
    /// An animator referencing the parent canvas
    /// </summary>
    public Animator ParentAnim;

    /// <summary>
    /// A reference to the fading in/out screen
    /// </summary>
    public RectTransform Fader;

    /// <summary>
    /// A sound played uppong a level button press
    /// </summary>
    public AudioClip PressSound;

    /// <summary>
    /// An audio source used to play the above sound
    /// </summary>
    private AudioSource _audioSource;

	/// <summary>
	/// Instantiated once in Start and destroyed before either exit path leaves the screen.
	/// </summary>
	public SFAdPlacement AdPrefab;

	private SFAdPlacement _adObject;

	private bool _paused;

	/// <summary>
	/// Set by the first back or level press and never cleared here, so later presses do nothing.
	/// </summary>
	private bool _leaving;

	public void Awake()
	{
        // Set in Awake so Start here, and in other scripts, reads this world's index. Start later
        // looks up Worlds[SFWorld.CurrentWorld].
        SFWorld.CurrentWorld = WorldIndex;
	}

    /// <summary>
    /// Generate the required number of level buttons and place them on map
    /// </summary>
    void Start()
    {
		CreateAds();

        SFAudioHelper.GetInstance().ChangeMusic(SFAudioHelper.GetInstance().LevelSelectionMusic);
        _audioSource = GetComponent<AudioSource>();

        // Worlds must contain an entry at WorldIndex.
        _world = SFShopManager.GetInstance().Worlds[WorldIndex];

        //Create an array of level buttons
        _levels = new SFLevelButton[_world.Levels.Length];

        _scrollRect = GetComponentInChildren<ScrollRect>();

        //Extend the content width to be the same as camera aspect ratio
        RectTransform rect = GetComponent<RectTransform>();
        // Width follows height times the camera aspect. For example, a height of 1080 at 16:9
        // gives 1920.
        rect.sizeDelta = new Vector2(rect.sizeDelta.y * Camera.main.aspect, rect.sizeDelta.y);

        //Create level connectors
        int i = 0;
        // Connector i joins dummy i-1 to dummy i, so n dummies give n-1 connectors and index 0 is
        // skipped.
        foreach (var o in LevelDummies)
        {
            if (i > 0)
            {
                Transform newLevelConnector = Instantiate(LevelConnector, LevelConnector.position, LevelConnector.rotation);
                newLevelConnector.gameObject.SetActive(true);
                newLevelConnector.position = LevelDummies[i].position;
                newLevelConnector.SetParent(Bg);
                // Length is the anchored distance divided by 70, so a gap of 140 gives -2. The
                // negative sign mirrors the connector back toward the previous dummy.
                newLevelConnector.localScale = new Vector3(-Vector2.Distance(newLevelConnector.GetComponent< RectTransform >().anchoredPosition, LevelDummies[i-1].GetComponent< RectTransform>().anchoredPosition) / 70, 1, 1);
                // Vector2.Angle is unsigned (0 to 180), so the sign comes from which dummy sits
                // higher.
                if (newLevelConnector.position.y < LevelDummies[i-1].position.y)
                {
                    newLevelConnector.eulerAngles = new Vector3(0, 0, -Vector2.Angle(Vector2.right, newLevelConnector.position - LevelDummies[i-1].position));
                }else
                {
                    newLevelConnector.eulerAngles = new Vector3(0, 0, Vector2.Angle(Vector2.right, newLevelConnector.position - LevelDummies[i-1].position));
                }
            }
            ++i;
        }

        // Create level buttons for the current world
        int lastUnlockedLevelIndex = -1;

        var c = 0;
        foreach (var o in _world.Levels)
        {
            // Levels beyond the number of dummies get no button. Their _levels entries stay null.
            if (c >= LevelDummies.Length)
            {
                break;
            }

            var levelButton = Instantiate(LevelButton, LevelButton.transform.position, LevelButton.transform.rotation);
            _levels[c] = levelButton;
            levelButton.OnButtonPressed = OnLevelButtonPressed;
            levelButton.gameObject.SetActive(true);
            levelButton.transform.position = LevelDummies[c].position;
            levelButton.transform.SetParent(Bg, true);
            levelButton.transform.localScale = Vector3.one;
            levelButton.transform.rotation = LevelDummies[c].rotation;
            levelButton.number.text = string.Empty + (c + 1);
            levelButton.number2.text = string.Empty + (c + 1);

            SFWorld world = SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld];
            LevelDummies[c].gameObject.SetActive(false);

            if (world.IsLevelFinished(c))
            {
                //Activate the finished level button
                levelButton.ActivateLevel(true, world.GetLevelStars(c));
            }
            else if (world.IsLevelUnlocked(c))
            {
                //Activate latest level available to play
                levelButton.ActivateLevel(false, 0);
                // Later unlocked but unfinished levels overwrite this, so the highest index wins.
                lastUnlockedLevelIndex = c;
            }
            else
            {
                // Locked levels get their dummy shown again instead of an activated button.
                LevelDummies[c].gameObject.SetActive(true);
            }

            ++c;
        }

        // With no such level, the view scrolls to the last created button. A CurrentLevel other
        // than -1, set by GoToLevel, overrides both choices and must index a created button.
        if (lastUnlockedLevelIndex == -1)
        {
            lastUnlockedLevelIndex = c - 1;
        }
        if (SFWorld.CurrentLevel != -1)
        {
            lastUnlockedLevelIndex = SFWorld.CurrentLevel;
        }

        // Scroll to last unlocked level
        ScrollToLevel(lastUnlockedLevelIndex);
    }

    /// <summary>
    /// Scroll the level view to make a particular level visible
    /// </summary>
    /// <param name="levelIndex">The index of the level</param>
    public void ScrollToLevel(int levelIndex)
    {
        // Get relative position of level button in scroll rect
        RectTransform levelButtonRect = _levels[levelIndex].GetComponent<RectTransform>();
        Vector3[] levelCorners = new Vector3[4];
        levelButtonRect.GetWorldCorners(levelCorners);
        float levelX = (levelCorners[0].x + levelCorners[2].x) / 2;

        // Get gameobject content boundaries
        Vector3[] contentCorners = new Vector3[4];
        _scrollRect.content.GetWorldCorners(contentCorners);
        float contentWidth = contentCorners[2].x - contentCorners[0].x;

        // Get scroll rect view boundaries
        Vector3[] viewCorners = new Vector3[4];
        _scrollRect.viewport.GetWorldCorners(viewCorners);
        float viewWidth = viewCorners[2].x - viewCorners[0].x;

        // Offsets the button's centre by half the view so it ends up centred. For example, with
        // content 3000, view 1000 and the level at 1800 from the left edge, objX is 1300 and the
        // position is 0.65.
        float objX = levelX - contentCorners[0].x - viewWidth / 2;
        // Clamp01 pins levels near either end to the edge of the scroll range.
        float normV = Mathf.Clamp01(objX / (contentWidth - viewWidth));

        _scrollRect.horizontalNormalizedPosition = normV;
    }

    /// <summary>
    /// Called every frame
    /// </summary>
    public void Update()
    {
        // Escape takes the same exit path as the on-screen back button, with no button to disable.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButtonClicked(null);
        }
    }

    /// <summary>
    /// Evnt called when the back button is pressed
    /// </summary>
    public void OnBackButtonClicked(Button button)
    {
        // Only the first back or level press leaves the screen.
        if (_leaving)
        {
            return;
        }
        _leaving = true;
        if (button != null)
        {
            button.interactable = false;
        }
        StartCoroutine(Exit());
    }

    public void OnLevelButtonPressed(int index)
    {
        if (_leaving)
        {
            return;
        }
        _leaving = true;
        SFAudioHelper.GetInstance().ChangeMusic(null);
        StartCoroutine(GoToLevel(index));
    }

    public IEnumerator GoToLevel(int levelIndex)
    {
		CloseAd();
		// The fade is centred on the pressed button's screen position.
		Fader.position = Camera.main.WorldToScreenPoint(_levels[levelIndex].transform.position);
        if (_audioSource != null && PressSound != null)
        {
            _audioSource.PlayOneShot(PressSound);
        }
        ParentAnim.SetTrigger("FadeOut");
        // Waits 1.1 s after the FadeOut trigger before the scene loads.
        yield return new WaitForSeconds(1.1f);
        SFWorld.CurrentLevel = levelIndex;
        var levelName = _world.Levels[levelIndex];
        // World 0, level 0 loads the "Intro" scene instead. SFIntro then loads Worlds[0].Levels[0]
        // itself.
        if (SFWorld.CurrentWorld == 0 && SFWorld.CurrentLevel == 0)
        {
            levelName = "Intro";
        }
        SFLevelLoader.Instance.LoadLevel(levelName);
	}

	private void CloseAd()
	{
		if (_adObject != null)
		{
			Destroy(_adObject.gameObject);
		}
	}

    /// <summary>
    /// Load the scene of the previous screen
    /// </summary>
    public IEnumerator Exit()
    {
		CloseAd();
        Fader.position = Camera.main.WorldToScreenPoint(transform.position);
        ParentAnim.SetTrigger("FadeOut");
        yield return new WaitForSeconds(1.1f);
        Application.LoadLevel("worlds");
	}

	public void CreateAds()
	{
		// The guard keeps this to a single ad instance.
		if (_adObject != null)
			return;
		_adObject = Instantiate(AdPrefab);
	}

	public void OnApplicationPause(bool pause)
	{
	}
}
