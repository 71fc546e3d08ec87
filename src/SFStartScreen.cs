/*
 * Runs the main menu. Awake initializes localization, and Start reports the game open, switches
 * the music and enables the achievements button once platform authentication calls back. When the
 * static GoToShop flag is set, Start opens the shop at once and clears the flag; otherwise it
 * keeps the screen awake, unlocks the first world, hides the shop and skins screens and fades in.
 * The button handlers either fade out and load a scene or open a dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;

public class SFStartScreen : MonoBehaviour
{
    /// <summary>
    /// As a static field it keeps its value across scene loads, and Start resets it after use.
    /// </summary>
    public static bool GoToShop = false;

    public SFBuyDialog ShopScreen;
    public SFSkinsScreen SkinsScreen;
    public SFOptionsDialog OptionsDialog;

    public RawImage Fader;
    public Button AchievementsButton;

    public void Awake()
	{
		// Awake runs before any Start in the scene, so localization is ready for the other menu
		// scripts.
		LEManager.Initialize();
	}

    private void Start()
    {
		SFAppMetrica.Instance.ReportEvent("OpenedGame", false);

        SFAudioHelper.GetInstance().ChangeMusic(SFAudioHelper.GetInstance().MainMusic);

        SFPlatformAchievementsManager.GetInstance().SetOnAuthenticatedAction(() =>
        {
            AchievementsButton.interactable = true;
        });

        if (GoToShop)
        {
            GoToShop = false;
            ShopScreen.Show();
        }
        else
        {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

            var worlds = SFShopManager.GetInstance().Worlds;
			// The first world is unlocked on every normal start of the menu.
			worlds[0].Locked = false;

            ShopScreen.gameObject.SetActive(false);
            SkinsScreen.gameObject.SetActive(false);

            SFAnimUtils.GetInstance().StartCoroutine(
                SFAnimUtils.GetInstance().FadeScreenInOut(Fader, 
                    true, 
                    null, 
                    0.5f
                )
            );
        }
    }

    public void OnPlayButtonClicked(Button button)
    {
        // The button stays disabled until the fade finishes, so repeated clicks cannot start a
        // second transition.
        button.interactable = false;

        SFAudioHelper.GetInstance().ChangeMusic(null);

        SFAnimUtils.GetInstance().StartCoroutine(
            SFAnimUtils.GetInstance().FadeScreen(Fader, () =>
            {
                button.interactable = true;
                
                // The played_intro flag in PlayerPrefs means the Intro scene loads on the first
                // play only; later plays load worlds.
                if(PlayerPrefs.GetInt("played_intro", 0) == 0)
                {
                    PlayerPrefs.SetInt("played_intro", 1);
                    Application.LoadLevel("Intro");
                }
                else
                {
                    Application.LoadLevel("worlds");
                }
            }, 0.5f, true)
        );
    }

    public void OnShopButtonClicked(Button button)
    {
        ShopScreen.Show();
    }

    public void OnSkinButtonClicked(Button button)
    {
        SkinsScreen.gameObject.SetActive(true);
        SkinsScreen.Show();
    }

    public void OnOptionsButtonClicked(Button button)
    {
        OptionsDialog.Show();
    }

    public void OnLotteryButtonClicked(Button button)
    {
        // The button is null when this is called from a locked skin panel's dialog.
        if (button != null) button.interactable = false;

        SFAnimUtils.GetInstance().StartCoroutine(
            SFAnimUtils.GetInstance().FadeScreen(Fader, () =>
            {
                if (button != null) button.interactable = true;
                SFLevelLoader.Instance.LoadLevel("CakeGame");
            }, 0.5f, false)
        );
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape, which is also the Android back key in Unity, asks for confirmation before
            // quitting.
            SFMessageDialog.Instance.ShowMessage(LEKeys.quit, true, 400, 250, Application.Quit);
        }
    }

    public void OnAchievementsButtonClicked()
    {
        SFPlatformAchievementsManager.GetInstance().ShowAchievementsPage();
    }
}
