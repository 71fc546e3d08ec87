/*
 * Runs the in-level HUD. Start builds a minimap by projecting the player, the level end and each
 * grab point through the map camera onto a 512-unit panel, freezes time, and works out the level's
 * maximum score from its cake and grab counts. The map continue button unfreezes time and starts
 * the player; cake pickups, grab counts and cat state changes then update the HUD. After Won sets
 * the win flag, LateUpdate counts the shown score up to the real score, and EnableLoadLevel then
 * saves progress, stars and world unlocks and shows the retry and continue buttons. Win and Lose
 * load the next scene, or reload the current one after a retry request.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;




public class SFUI : MonoBehaviour
{
    public Image CatCakeIndicator;
    public Image CatCakeIndicatorGlow;

    public Animator Anim;

    /// <summary>
    /// Set in Start to the number of SFCatcake objects in the scene, and used as the divisor for
    /// the cake bar fill and the pickup sound pitch.
    /// </summary>
    private int _maxCakes;
    private int _cakes;

    public AudioSource aud;
    public AudioSource ScaleSource;

    public AudioClip CatCakeUI;
    public AudioClip CatCakeFullUI;
    public AudioClip MapClick;
    public AudioClip PointerStop;

    public Transform UiParticle;
    public Transform UiCoin;
    public Transform UiGem;

    public RectTransform EndLevel;

    public RectTransform MapPlayer;
    public RectTransform MapGpoint;
    public RectTransform MapEnd;

    public SFConsumableButton TrajectoryButton;
    public Image ConsumableBackground;

    public SFReviveDialog ReviveDialog;

    Camera _mapCam;
    SFMapCamera _mapScr;
    Transform _player;

    private SFGrabPoint[] _grabpoints;

    private bool _started;
    public bool Lost;

    private bool _canLoadLevel;
    public Text ScoreText;
    public Text GrabText;

    private bool won = false;
    /// <summary>
    /// Read in LateUpdate as a 0 to 1 progress value for the score count-up. Nothing in this class
    /// changes it after its initializer.
    /// </summary>
    public float _scoreCounted = 0;
    private int _scoreUI = 0;
    private int _levelScore = 0;

    /// <summary>
    /// Gains 3000 per cake pickup and the grab bonus in Won. Start resets it, along with
    /// _timesGrabbed.
    /// </summary>
    public static int _score = 0;
    public static int _timesGrabbed = 0;
    private int _shownTimesGrabbed = 0;

    private bool _paused;

    /// <summary>
    /// Grab budget for the level. It comes from SFLevelStats when one exists, otherwise from the
    /// number of grab points.
    /// </summary>
    public static int grab = 2;

    public Transform CoinTransform;
    public Transform GemTransform;

    public Transform[] StarTransforms;

    public SFWorldUnlockedDialog WorldUnlockedDialog;

    private bool _fixAnim = false;
    public AudioClip PauseSound;

    public UnityEngine.Events.UnityAction<SFItemType, bool> OnConsumableActivatedAction;
    public SFShopButton PauseButton;

    public GameObject FaderObject;

    public SFShopButton MapContinueButton;
    public SFShopButton EndLevelContinueButton;
    public SFShopButton RetryButton;

    /// <summary>
    /// Set by the retry button and read by Win. The public Retry flag below is read and cleared
    /// only by Lose.
    /// </summary>
    private bool _retry;

    [HideInInspector]
    public bool Retry;

    public CanvasGroup UiCanvasGroup;

    public Sprite EmptyStarSprite;
    public Sprite EmptyStarSpriteLarge;
    private bool _visible = true;

    private void Start()
    {
        // Only the map continue button is shown at first; the pause button stays hidden until
        // OnMapContinueButtonClicked reveals it.
        StartCoroutine(SFAnimUtils.ShowWindow(MapContinueButton.transform, false));
        // Hide consumables
        TrajectoryButton.gameObject.SetActive(false);

        PauseButton.gameObject.SetActive(false);

        _player = FindObjectOfType<SFPlayer>().transform;
        _maxCakes = FindObjectsOfType<SFCatcake>().Length;
        _mapScr = FindObjectOfType<SFMapCamera>();
        _mapCam = _mapScr.GetComponent<Camera>();

        // WorldToViewportPoint returns x and y from 0 to 1 across the map camera's view, so
        // scaling by 512 places the marker on the map panel. For example, viewport (0.5, 0.25)
        // becomes (256, 128).
        MapPlayer.anchoredPosition = _mapCam.WorldToViewportPoint(_player.position) * 512;
        MapEnd.anchoredPosition = _mapCam.WorldToViewportPoint(FindObjectOfType<SFLevelEnd>().transform.position) * 512;
        _grabpoints = FindObjectsOfType<SFGrabPoint>();

        int i = 0;
        foreach (SFGrabPoint item in _grabpoints)
        {
            // Each clone copies the template marker and its parent. The template is hidden only
            // after the loop, so the clones stay active.
            GameObject go = Instantiate(MapGpoint.gameObject, MapGpoint.position, MapGpoint.rotation);
            RectTransform trans = go.GetComponent<RectTransform>();
            trans.SetParent(MapGpoint.parent);

            trans.anchoredPosition = _mapCam.WorldToViewportPoint(_grabpoints[i].transform.position) * 512;
            i++;
        }

        MapGpoint.gameObject.SetActive(false);

        // Gameplay stays frozen until OnMapContinueButtonClicked sets the time scale back to 1.
        Time.timeScale = 0;
        _score = 0;
        _timesGrabbed = 0;
        var levelStats = FindObjectOfType<SFLevelStats>();
        if (levelStats)
        {
            grab = levelStats.LevelGrabs;
            Debug.Log("LevelStats object detected.");
        }
        else
        {
            Debug.Log("LevelStats object not detected, using automatic stats.");
            grab = _grabpoints.Length;
        }
        // This is the ceiling the LateUpdate count-up interpolates toward. For example, 4 cakes
        // and 5 grabs give 12000 + 5000 = 17000.
        _levelScore = (_maxCakes * 3000) + (grab * 1000);

        GrabText.text = "" + grab;

        // The button callbacks pass the button itself, so the handlers can read its ItemType.
        TrajectoryButton.OnActivated = () => OnConsumableActivated(TrajectoryButton);
        TrajectoryButton.OnDeactivated = () => OnConsumableDeactivated(TrajectoryButton);
    }

    public void OnMapContinueButtonClicked()
    {
        // Guards against repeated clicks restarting the level, the animation trigger and the pause
        // button reveal.
        if (_started)
        {
            return;
        }
        Time.timeScale = 1;
        _started = true;

        _player.GetComponent<SFPlayer>().Started = true;
        StartCoroutine(SFAnimUtils.ShowWindow(PauseButton.transform, false));

        Anim.SetTrigger("OnStart");
        TrajectoryButton.gameObject.SetActive(true);
    }

    public void OnRetryButtonClicked()
    {

        // Both end-level buttons do nothing until EnableLoadLevel has set _canLoadLevel after the
        // score count finishes.
        if (_canLoadLevel == false)
        {
            return;
        }

        StartCoroutine(SFAnimUtils.CloseWindow(RetryButton.transform, 1, false));
        StartCoroutine(SFAnimUtils.CloseWindow(EndLevelContinueButton.transform, 1, false));

        Anim.SetTrigger("OnNextLevel");
        // Only this flag tells retry apart from continue; both fire the same animator trigger, and
        // Win reads the flag to choose the scene.
        _retry = true;
    }

    public void OnEndLevelContinueButtonClicked()
    {
        if (_canLoadLevel == false)
        {
            return;
        }
        StartCoroutine(SFAnimUtils.CloseWindow(RetryButton.transform, 1, false));
        StartCoroutine(SFAnimUtils.CloseWindow(EndLevelContinueButton.transform, 1, false));

        Anim.SetTrigger("OnNextLevel");
    }

    public void UpdateUICake(int cakes)
    {
        if (Lost)
        {
            return;
        }

        // The score always rises by 3000 per call, whatever the cakes argument is.
        _cakes += cakes;
        _score += 3000;
        CatCakeIndicator.fillAmount = 1.0f * _cakes / _maxCakes;
        CatCakeIndicatorGlow.fillAmount = 1.0f * _cakes / _maxCakes;

        if (_cakes < _maxCakes)
        {
            Anim.SetTrigger("OnCake");
            // The pitch rises with progress. For example, 2 of 4 cakes gives 0.8 + 0.4 × 0.5 =
            // 1.0. The final cake takes the other branch at pitch 1.0 with the full-bar clip.
            aud.pitch = 0.8f + (0.4f * _cakes / _maxCakes);
            aud.PlayOneShot(CatCakeUI, 1.0f);

            return;
        }

        Anim.SetTrigger("OnAllCakes");
        aud.pitch = 1.0f;
        aud.PlayOneShot(CatCakeFullUI, 1.0f);
    }

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnPauseButtonClicked();
        }

        if (_fixAnim == false)
        {
            // isso funciona como o melhor design, realmente
            // aquela sensa de spawn delayed
            Anim.SetFloat("Speed", 1.0f);
        }

        if (Input.GetMouseButtonDown(0))
        {
        }

        // This block runs every frame between Won and EnableLoadLevel. It keeps time frozen and
        // moves the main camera to (1000, 1000, 0).
        if (won && !_canLoadLevel)
        {
            Time.timeScale = 0.0f;
            if (Camera.main)
            {
                Camera.main.transform.position = new Vector3(1000.0f, 1000.0f, 0.0f);
            }
            // For example, with _levelScore 17000 and _scoreCounted 0.5 the display reads 8500. If
            // _score is only 8000, the check below clamps the display to 8000 and ends the count.
            _scoreUI = Mathf.RoundToInt(Mathf.Lerp(0.0f, _levelScore, _scoreCounted));

            // Once the counted value passes the real score, or the count reaches the target, the
            // display sticks at _score, counting stops and the end buttons appear. After that,
            // _canLoadLevel ends this block.
            if (_scoreUI > _score || _scoreCounted >= 1)
            {
                _scoreUI = _score;
                Anim.SetFloat("CountSpeed", 0);

                EnableLoadLevel();

                ScaleSource.Stop();
                ScaleSource.PlayOneShot(PointerStop, 1.0f);
            }


            ScoreText.text = "" + _scoreUI;
        }

        // The counter only refreshes when the grab count changed since the last frame.
        // _shownTimesGrabbed remembers the last value shown.
        if (_timesGrabbed != _shownTimesGrabbed && _timesGrabbed > 0)
        {

            // Grabs past the budget show as 0 rather than a negative number. For example, a budget
            // of 3 with 5 grabs shows "0".
            if (grab - _timesGrabbed < 0)
            {
                GrabText.text = "0";
            }
            else
            {
                GrabText.text = "" + (grab - _timesGrabbed);
            }
            _shownTimesGrabbed = _timesGrabbed;

            Anim.SetTrigger("OnGrab");
        }

    }

    public void Won()
    {
        // The bonus is twice the grab budget minus the grabs used, floored at zero and worth 1000
        // each. For example, a budget of 3 with 4 used gives 2000, and 7 used gives 0.
        int bonusGrabs = ((grab * 2) - _timesGrabbed);
        if (bonusGrabs < 0)
        {
            bonusGrabs = 0;
        }
        _score += bonusGrabs * 1000;
        won = true;
    }

    public void Lose()
    {
        // The world's SceneName is loaded, unless Retry was set; in that case the currently loaded
        // scene reloads and Retry is cleared for the next use.
        var currentWorld = SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld];

        var levelName = currentWorld.SceneName;
        if (Retry)
        {
            // Not pretty, but this participates in poor architecture decisions...
            levelName = Application.loadedLevelName;
            Retry = false;
        }

        SFLevelLoader.Instance.LoadLevel(levelName);
    }

    public void Win()
    {
        var currentWorld = SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld];

        // The current scene reloads when the retry button was used; otherwise the current world's
        // SceneName loads.
        var levelName = _retry ? Application.loadedLevelName : currentWorld.SceneName;
        SFLevelLoader.Instance.LoadLevel(levelName);

        // Gotta reset this here on win because it was set to 0 when spawning coins
        Time.timeScale = 1f;
    }

    public void SpawnParticle()
    {
        var go = Instantiate(UiParticle, UiParticle.position, UiParticle.rotation);
        go.SetParent(EndLevel);
        go.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs only once per level because of the _canLoadLevel guard, even though LateUpdate can
    /// reach it.
    /// </summary>
    public void EnableLoadLevel()
    {
        if (_canLoadLevel)
        {
            return;
        }

        EndLevelContinueButton.gameObject.SetActive(true);
        RetryButton.gameObject.SetActive(true);

        _canLoadLevel = true;

        var world = SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld];
        world.SetLevelFinished(SFWorld.CurrentLevel, true);
        var levelStars = world.GetLevelStars(SFWorld.CurrentLevel);
        // The animator's "Stars" integer holds the value last passed to Stars. The saved count
        // only ever goes up.
        var starsCount = Anim.GetInteger("Stars");
        if (starsCount > levelStars)
        {
            world.SetLevelStars(SFWorld.CurrentLevel, starsCount, true);
        }

        // Check possible world unlock
        {
            // Get world that is unlocked with current one
            var relationWorld = SFShopManager.GetInstance().Worlds.FirstOrDefault(x => x.RequiredWorld == world.Name);
            // Check if world exists and locked
            if (relationWorld != null && relationWorld.Locked)
            {
                var totalStars = world.GetNumStars(); // this is not efficient, should be cached
                if (totalStars >= 28)
                {
                    relationWorld.Locked = false;

                    SFPlatformAchievementsManager.GetInstance().IncrementAchievement("explorer");

                    WorldUnlockedDialog.WorldNameText.text = LEManager.GetLocString(relationWorld.DisplayName);
                    WorldUnlockedDialog.WorldImage.sprite = relationWorld.ThumbnailSprite;

                    WorldUnlockedDialog.Show();
                }
            }
        }

    }

    /// <summary>
    /// The value is used as a 1-based index into StarTransforms, so it must be between 1 and that
    /// array's length. The saved star count changes only in EnableLoadLevel, so each call before
    /// then is compared with the count from earlier plays.
    /// </summary>
    public void Stars(int value)
    {
        Anim.SetInteger("Stars", value);

        var world = SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld];
        var levelStars = world.GetLevelStars(SFWorld.CurrentLevel);
        if (value > levelStars)
        {
            // Beating the saved count grants 5 tokens and spawns five coin visuals at that star.
            // Reaching 3 stars also grants 3 crystals and a gem visual.
            SFShopManager.GetInstance().AddItemAmount(SFItemType.Tokens, 5);

            for (int i = 0; i < 5; i++)
            {
                var coin = Instantiate(CoinTransform);
                coin.gameObject.SetActive(true);
                coin.transform.position = StarTransforms[value - 1].position;
                // worldPositionStays is true, so the position set just above survives the
                // reparenting.
                coin.transform.SetParent(StarTransforms[value - 1].parent, true);
            }

            if (value == 3)
            {
                SFShopManager.GetInstance().AddItemAmount(SFItemType.Crystals, 3);

                var gem = Instantiate(GemTransform);
                gem.gameObject.SetActive(true);
                gem.transform.position = StarTransforms[value - 1].position;
                gem.transform.SetParent(StarTransforms[value - 1].parent, true);

            }
        }

    }

    public void UiSound(AudioClip clip)
    {
        SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(clip, 1.0f);
    }

    public void PlayScale()
    {
        ScaleSource.Play();
    }


    /// <summary>
    /// The Escape key in LateUpdate also comes through here, so the revive-dialog check covers both
    /// inputs.
    /// </summary>
    public void OnPauseButtonClicked()
    {
        // can't pause in revive screen
        if (ReviveDialog.gameObject.activeSelf)
        {
            return;
        }

        StartCoroutine(Pause());
    }

    /// <summary>
    /// This coroutine never yields a value, so it runs to the end within the StartCoroutine call.
    /// The _paused flag stops a second pause dialog from opening. Everything changed here is
    /// restored only in the dialog's closing callback.
    /// </summary>
    public IEnumerator Pause()
    {
        if (_paused)
        {
            yield break;
        }
        _paused = true;

        Time.timeScale = 0;

        SFPauseDialog.Instance.Show();

        Anim.SetBool("Paused", true);

        SFAudioHelper.GetInstance().SetMusicVolume(0.25f);



        SFPauseDialog.Instance.OnClosedAction = () =>
        {
            _paused = false;

            Time.timeScale = 1;

            Anim.SetBool("Paused", false);

            SFAudioHelper.GetInstance().SetMusicVolume(1);

            SFPauseDialog.Instance.Close();
        };

    }
    /// <summary>
    /// Grabbed enables the trajectory button. Released spends one Trajectory item if the button is
    /// active, disables the button and shows the HUD. Idle hides the HUD.
    /// </summary>
    public void NotifyCatStateChanged(SFCatState catState)
    {
        switch (catState)
        {
            case SFCatState.Grabbed:
                {
                    TrajectoryButton.SetInteractable(true);
                    break;
                }
            case SFCatState.Released:
                {
                    if (TrajectoryButton.Activated)
                    {
                        SFAppMetrica.Instance.ReportEvent("UsedTrajectory", false);
                        SFShopManager.GetInstance().AddItemAmount(SFItemType.Trajectory, -1);
                        StartCoroutine(TrajectoryButton.Deactivate());
                    }
                    TrajectoryButton.SetInteractable(false);
                    ShowUI(true);
                    break;
                }
            case SFCatState.Idle:
                {
                    ShowUI(false);
                    break;
                }
        }
    }

    public void OnConsumableActivated(SFConsumableButton consumableButton)
    {
        StartCoroutine(ActivateConsumableAnimation(consumableButton, true));
        OnConsumableActivatedAction(consumableButton.ItemType, true);
    }

    public void OnConsumableDeactivated(SFConsumableButton consumableButton)
    {
        StartCoroutine(ActivateConsumableAnimation(consumableButton, false));
        OnConsumableActivatedAction(consumableButton.ItemType, false);
    }

    /// <summary>
    /// Fades the consumable background's alpha over 0.3 seconds in the button's color. Deactivation
    /// passes the flipped flag to Interpolate.
    /// </summary>
    public IEnumerator ActivateConsumableAnimation(SFConsumableButton button, bool activate)
    {
        yield return SFAnimUtils.Interpolate(0.3f, t =>
        {
            ConsumableBackground.color = new Color(button.ConsumableColor.r,
                button.ConsumableColor.g,
                button.ConsumableColor.b,
                Mathf.Lerp(0.0f, 1, t));
        }, !activate);
    }

    /// <summary>
    /// Only the stars already saved from earlier plays get the empty-star sprites.
    /// GetComponentsInChildren also returns the star's own Image, which then receives the large
    /// sprite in place of the small one.
    /// </summary>
    public void StartWinAnimation()
    {
        aud.pitch = 1;

        Anim.SetTrigger("OnWin");

        var world = SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld];
        var stars = world.GetLevelStars(SFWorld.CurrentLevel);
        for (int i = 0; i < stars; i++)
        {
            Image[] images = StarTransforms[i].GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                image.sprite = EmptyStarSprite;
            }
            StarTransforms[i].GetComponent<Image>().sprite = EmptyStarSpriteLarge;
        }
    }

    /// <summary>
    /// Calls that match the current visibility return early, so repeated Idle or Released
    /// notifications start no new fades. The fader stays off for the length of the alpha fade and
    /// is turned back on by a delayed call.
    /// </summary>
    public void ShowUI(bool show, bool fast = false)
    {
        if (_visible == show)
        {
            return;
        }
        _visible = show;
        float delay = fast ? 0.05f : 0.3f;
        TrajectoryButton.gameObject.SetActive(show);

        FaderObject.SetActive(false);

        StartCoroutine(SFAnimUtils.Interpolate(delay, x =>
        {
            UiCanvasGroup.alpha = x;
        }, !show));

        SFAnimUtils.GetInstance().ExecuteDelayed(() => FaderObject.SetActive(true), delay);
    }
}
