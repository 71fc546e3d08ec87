/*
 * Runs a cake-eating prize round. ResetCake fills six hidden prize slots with two zonks and four
 * weighted random prizes, shuffles them onto the prize templates and shows the play dialog. Paying
 * 10 tokens in OnPlayButtonClicked sets _playing; Update then turns clicks on cake pieces into
 * EatPiece coroutines, which reveal the matching template and count wins and zonks. Four wins or
 * two zonks end the round, AwardPrizes credits everything in _prizesWon through SFShopManager with
 * unlock dialogs, and ResetCake starts the next round. SimulateAverage reruns the same draw logic
 * offline and logs average outcomes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using LocalizationEditor;

public class SFCakeGame : MonoBehaviour
{
    public RawImage Fader;

    /// <summary>
    /// ResetCake and Simulate put this prize in both zonk slots of every round.
    /// </summary>
    public SFCakePrize ZonkPrize;
    /// <summary>
    /// Pool that RandomPrizes draws four entries from, weighted by each entry's ChanceMultiplier;
    /// the same entry can be drawn more than once.
    /// </summary>
    public SFCakePrize[] CakePrizes;
    /// <summary>
    /// Indexed in parallel with CakePieces: the template at index i holds the prize revealed when
    /// piece i is eaten, and ResetCake writes six entries.
    /// </summary>
    public SFCakePrizeTemplate[] PrizeTemplates;
    public Transform[] CakePieces;
    public Transform PlayDialog;
    public Button BackButton;
    
    Animator _animator;

    public AudioClip[] EatSounds;
    public AudioClip[] WinSounds;
    public AudioClip ZonkSound;
    public AudioSource MusicAudioSource;

    public Transform SkinUnlockedDialog;
    public Transform TrailUnlockedDialog;

    int _wins;
    int _zonks;
    /// <summary>
    /// Gates Update: clicks are ignored until a paid Play starts the round, and again once EatPiece
    /// sees the round end.
    /// </summary>
    bool _playing;
    AudioSource _audioSource;
    /// <summary>
    /// Counts the pieces eaten this round and picks the next EatSounds clip; ResetCake sets it back
    /// to 0.
    /// </summary>
    int _curPiece;


    /// <summary>
    /// Non-zonk prizes eaten this round, in order; AwardPrizes reads it and ResetCake clears it.
    /// </summary>
    List<SFCakePrize> _prizesWon = new List<SFCakePrize>();

    public GameObject NotEnoughCoinsDialog;

    // Use this for initialization
    void Start()
    {
	    _animator = GetComponent<Animator>();
	    _audioSource = GetComponent<AudioSource>();
        // The fade coroutine is owned by the SFAnimUtils instance, not by this component.
        SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.GetInstance().FadeScreenInOut(Fader, true, null, .5f));

	    ResetCake();
	}
	
	public void ResetCake()
	{
        SFAudioHelper.GetInstance().ChangeMusic(SFAudioHelper.GetInstance().CakeGameMusic);

        _prizesWon.Clear();
        _curPiece = 0;
        // Slots 0 and 1 are the zonks and slots 2 to 5 the random prizes; the shuffled indices
        // then scatter them across the templates.
        SFCakePrize[] prizes = new SFCakePrize[6];
        prizes[0] = prizes[1] = ZonkPrize;
        SFCakePrize[] rand = RandomPrizes();
        for (int i = 0; i < 4; i++)
            prizes[i + 2] = rand[i];

        // Assign prizes to prize templates
        int[] assignment = RandomAssignment();
        for (int i = 0; i < 6; i++)
        {
            // assignment is a permutation of 0 to 5, so each of the six prizes lands on exactly
            // one template.
            PrizeTemplates[i].SetPrize(prizes[assignment[i]]);
        }

        foreach (var cp in CakePieces)
        {
            cp.gameObject.SetActive(true);
            var image = cp.GetComponentInChildren<Image>();
            // Pieces start fully transparent, and re-enabling the collider makes each one
            // clickable again after the previous round disabled or deactivated it.
            image.color = new Color(1, 1, 1, 0);
            var col = cp.GetComponent<Collider2D>();
            col.enabled = true;
        }

	    _wins = 0;
	    _zonks = 0;
        // Clicks stay ignored until OnPlayButtonClicked pays for the round.
        _playing = false;

        // Show Play Dialog
        SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
        StartCoroutine(SFAnimUtils.ShowWindow(PlayDialog));
        StartCoroutine(SFAnimUtils.ShowWindow(BackButton.transform));


        // The cake-appear trigger fires 0.4 s later, after the windows have started opening.
        SFAnimUtils.GetInstance().ExecuteDelayed(
            delegate {
            _animator.SetTrigger("OnCakeAppear");
            }
            , 0.4f);
	}

    public void OnBackButtonClicked(Button button)
    {
        button.interactable = false;

        StartCoroutine(HideCakeGame());
    }

    System.Collections.IEnumerator HideCakeGame()
    {
        // Fade and move to start screen
        SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.GetInstance().FadeScreen(Fader, delegate () { Application.LoadLevel("main"); }, .5f, true));
        // The fade, whose callback loads the "main" scene, was started on the SFAnimUtils
        // instance, so this coroutine can end at once.
        yield break;
    }

	
	// Update is called once per frame
	public void Update()
    {
	    if (!_playing)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            // The click's screen position is mapped into world space so OverlapPoint can test it
            // against the pieces' 2D colliders.
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            Collider2D hit = Physics2D.OverlapPoint(mousePosition);

            if (hit != null)
            {
                // Disabling the collider first stops another click from eating the same piece
                // while its coroutine runs.
                hit.enabled = false;

                StartCoroutine(EatPiece(hit.transform));
            }
        }
	}


    /// <summary>
    /// Runs synchronously up to its first yield, so _playing is already cleared when the round ends
    /// before Update can take another click. A round ends at the second zonk or the fourth win, so
    /// at most five pieces are eaten (for example three wins then two zonks) and EatSounds needs at
    /// least five clips.
    /// </summary>
    System.Collections.IEnumerator EatPiece(Transform transform)
    {
	    // Play eat sound
	    _audioSource.PlayOneShot(EatSounds[_curPiece++]);

        // find the index of the transform and select the corresponding prize
        int index = Array.IndexOf(CakePieces, transform);
        // A transform that is not in CakePieces ends the coroutine here, after the eat sound has
        // already advanced _curPiece.
        if (index == -1)
            yield break;

        // Show the selected prize from that piece
        PrizeTemplates[index].Appear();

        // call the eat animation trigger
        _animator.SetTrigger("OnEatPiece");

        // Get the prize for the piece
        SFCakePrize prize = PrizeTemplates[index].GetPrize();

        // increment zonk or win
        if (prize.PrizeItem == SFItemType.Zonk)
        {
            _zonks++;
        }
        else
        {
            _wins++;
            _prizesWon.Add(prize);
        }

        // With two zonk slots and four prize slots, two zonks or four wins are the only ways a
        // round can finish.
        bool lost = _zonks == 2;
        bool won = _wins == 4;

        // Fade the eaten piece
        Image img = transform.GetComponentInChildren<Image>();
        if (lost || won)
        {
            // Cleared before the first yield so no further piece can be clicked during the
            // end-of-round sequence.
            _playing = false;
        }
        // The piece's image alpha follows t for 0.5 s, starting from the transparent value
        // ResetCake gave it; after that the piece is deactivated.
        yield return SFAnimUtils.Interpolate(0.5f, (t) =>
            img.color = new Color(1, 1, 1, 0 + t), false);
        transform.gameObject.SetActive(false);


        // Check if the player won or lost
        if (prize.PrizeItem == SFItemType.Zonk)
        {
            // Play zonk sound
            _audioSource.PlayOneShot(ZonkSound);
        }
        else
        {
            // Play win sound
            _audioSource.PlayOneShot(WinSounds[_wins - 1]);
        }

        // A lost round still pays out: prizes eaten before the second zonk are awarded before the
        // reset.
        if (lost)
        {
            // Lost the game
            SFAudioHelper.GetInstance().ChangeMusic(null);
            _animator.SetTrigger("OnLose");
            yield return new WaitForSeconds(1);

            // Hide prize templates
            foreach (var prizeTemplate in PrizeTemplates)
            {
                prizeTemplate.Disappear();
            }

            yield return AwardPrizes();
            yield return new WaitForSeconds(2);

            // Reset the cake
            ResetCake();
        }
        else if (won)
        {
            // Won the game
            if (_zonks == 0)
            {
                // Reached only when all four prizes came before any zonk.
                SFPlatformAchievementsManager.GetInstance().IncrementAchievement("birthday");
            }
            SFAudioHelper.GetInstance().ChangeMusic(null);
            _animator.SetTrigger("OnWin");

            // Reveal the answers
            for (int i = 0; i < PrizeTemplates.Length; i++)
            {
                var prizeTemplate = PrizeTemplates[i];
                // Templates not yet shown are revealed and their pieces faded the same way, but
                // those pieces stay active until ResetCake.
                if (!prizeTemplate.HasAppeared())
                {
                    var piece = CakePieces[i];
                    var pieceImage = piece.GetComponentInChildren<Image>();
                    StartCoroutine(SFAnimUtils.Interpolate(0.5f, (t) =>
                        pieceImage.color = new Color(1, 1, 1, 0 + t), false));
                    prizeTemplate.Appear();
                }
            }
            yield return new WaitForSeconds(2);


            // Hide prize templates
            foreach (var prizeTemplate in PrizeTemplates)
            {
                prizeTemplate.Disappear();
            }

            yield return AwardPrizes();
            yield return new WaitForSeconds(1.8f);



            // Reset the cake
            ResetCake();
        }
        else if (prize.PrizeItem == SFItemType.Zonk)
        {
            // A round that is still running only plays the per-piece reaction.
            _animator.SetTrigger("OnZonk");
        }
        else
        {
            _animator.SetTrigger("OnPrize");
        }
    }

    public void OnPlayButtonClicked()
    {
        // Tries to take 10 tokens by adding -10. The round starts only when AddItemAmount returns
        // true; a false result opens the not-enough-coins dialog instead.
        if (SFShopManager.GetInstance().AddItemAmount(SFItemType.Tokens, -10))
        {
            SFAppMetrica.Instance.ReportEvent("PlayedCakeGame");
	        // Hide Back Button and Play Dialog
	        StartCoroutine(SFAnimUtils.CloseWindow(BackButton.transform, delay: 1, ensureMinimumTime: true));
            StartCoroutine(SFAnimUtils.CloseWindow(PlayDialog, delay: 1, ensureMinimumTime: true));
            // Clicks are accepted from here on, while the dialog and back button are still
            // closing.
            _playing = true;

        }
        else
        {
            SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
            StartCoroutine(SFAnimUtils.ShowWindow(NotEnoughCoinsDialog.transform));
        }
    }

    public void OnSkinUnlockedWindowClosed()
    {
	    StartCoroutine(SFAnimUtils.CloseWindow(SkinUnlockedDialog, delay: 1, ensureMinimumTime: true));
	}

    public void OnTrailunlockedWindowClosed()
    {
        StartCoroutine(SFAnimUtils.CloseWindow(TrailUnlockedDialog, delay: 1, ensureMinimumTime: true));
    }

    /// <summary>
    /// First adds the prizes that unlock a skin or trail and shows the dialog of each one that
    /// reaches its unlock quantity; the second loop then adds the remaining prize amounts.
    /// </summary>
    public IEnumerator AwardPrizes()
    {
        SFShopManager shopManager = SFShopManager.GetInstance();
        // Unlockables
        foreach (var p in _prizesWon)
        {
            if (p.PrizeItem == SFItemType.Zonk) continue;

            // Takes the first unlockable whose UnlocksWithItemType matches. A prize with no such
            // unlockable is skipped here and credited by the second loop.
            var uItem = shopManager.UnlockableItems.FirstOrDefault(delegate(SFUnlockableItem x) { return x.UnlocksWithItemType == p.PrizeItem; });
            // The unlockable's amount is added here; an unlock dialog is shown when this add
            // reaches the unlock quantity.
            bool wasLocked = uItem != null && !uItem.IsUnlocked;
            // wasLocked is read before the add, so the dialog appears only on the add that flips
            // IsUnlocked; prizes for an item that is already unlocked are still added but show
            // nothing.
            if (uItem != null && shopManager.AddItemAmount(uItem.UnlocksWithItemType, p.Quantity) && wasLocked && uItem.IsUnlocked)
            {
                // Display unlocked
                int unlockedIndex = -1;
                // The loop has no break, so when several replacers match, the last one wins.
                for (int i = 0; i < shopManager.SkinReplacers.Length; i++)
                {
                    if (shopManager.SkinReplacers[i].Item == p.PrizeItem)
                    {
                        unlockedIndex = i;
                    }
                }
                if (unlockedIndex != -1)
                {
                    // display skin unlock
                    var obj = SkinUnlockedDialog.transform.FindChild("obj");
                    // Destroy is deferred to the end of the frame, so GetComponentsInChildren
                    // below still finds the old preview's components.
                    foreach (Transform child in obj)
                    {
                        Destroy(child.gameObject);
                    }
                    StartCoroutine(SFAnimUtils.ShowWindow(SkinUnlockedDialog));
	                // The current girl and boy skin indices are read after UseSkin, and the
	                // preview prefab is picked by whichever of them equals unlockedIndex; if
	                // neither does, no preview is created.
	                shopManager.UseSkin(shopManager.SkinReplacers[unlockedIndex], true);
                    int curGirlSkinIndex = shopManager.GetUsedSkinIndex(SFItemType.GirlSkin);
                    int curBoySkinIndex = shopManager.GetUsedSkinIndex(SFItemType.BoySkin);

                    // Disable replacers 
                    SFSkinReplacer[] children = SkinUnlockedDialog.transform.GetComponentsInChildren<SFSkinReplacer>();
                    for (int j = 0; j < children.Length; j++)
                        children[j].enabled = false;

                    // Instantiate a skin replacer to display the skin
                    if (curGirlSkinIndex == unlockedIndex)
                    {
                        var go = Instantiate(shopManager.SkinReplacers[unlockedIndex].GirlReplacerPrefab, SkinUnlockedDialog.transform, false);
                        go.transform.SetParent(obj);
                    }
                    else if (curBoySkinIndex == unlockedIndex)
                    {
                        var go = Instantiate(shopManager.SkinReplacers[unlockedIndex].BoyReplacerPrefab, SkinUnlockedDialog.transform, false);
                        go.transform.SetParent(obj);
                    }
                    // Each unlock holds this coroutine for 3 s, so several unlocks in one round
                    // show one after another.
                    yield return new WaitForSeconds(3);
                    StartCoroutine(SFAnimUtils.CloseWindow(SkinUnlockedDialog));
                    // Skips the trail search once a skin has matched.
                    continue;
                }
                int unlockedTrailIndex = -1;
                // The same last-match search, over the trail replacers.
                for (int i = 0; i < shopManager.TrailReplacers.Length; i++)
                {
                    if (shopManager.TrailReplacers[i].TrailType == p.PrizeItem)
                    {
                        unlockedTrailIndex = i;
                    }
                }
                if (unlockedTrailIndex != -1)
                {
                    // display trail unlock
                    var obj = TrailUnlockedDialog.transform.FindChild("obj");
                    foreach (Transform child in obj)
                    {
                        Destroy(child.gameObject);
                    }
                    StartCoroutine(SFAnimUtils.ShowWindow(TrailUnlockedDialog));
                    shopManager.UseTrail(shopManager.TrailReplacers[unlockedTrailIndex]);

                    // Disable replacers 
                    SFTrailReplacer[] children = TrailUnlockedDialog.transform.GetComponentsInChildren<SFTrailReplacer>();
                    for (int j = 0; j < children.Length; j++)
                        children[j].enabled = false;

                    var go = Instantiate(shopManager.TrailReplacers[unlockedTrailIndex].TrailPrefab, TrailUnlockedDialog.transform, false);
                    go.transform.SetParent(obj);
                    yield return new WaitForSeconds(3);
                    StartCoroutine(SFAnimUtils.CloseWindow(TrailUnlockedDialog));
                    continue;
                }
            }
        }

        // Others
        foreach (var p in _prizesWon)
        {
            // Unlockable prizes were added by the first loop.
            if (p.PrizeItem == SFItemType.Zonk || shopManager.UnlockableItems.Any(delegate(SFUnlockableItem x) { return x.UnlocksWithItemType == p.PrizeItem; }))
            {
                continue;
            }

            // The result of AddItemAmount is ignored here, and each credit is followed by a 0.3 s
            // pause.
            shopManager.AddItemAmount(p.PrizeItem, p.Quantity);
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Runs Simulate 10000 times from 530 coins and logs two things per item type: the mean amount
    /// per run, and the mean unlock round over the runs that reached it.
    /// </summary>
    public void SimulateAverage()
    {
        int startCoins = 530;
        int iters = 10000;
        // Assumes SFItemType values 0 to 14; the output loop casts each index back to the enum for
        // its label.
        int itemCount = 15;
        float[] avgItems = new float[itemCount];
        float[] avgUnlock = new float[itemCount];
        int[] unlockWins = new int[itemCount];
        float avgRounds = 0;


        for (int i = 0; i < iters; i++)
        {
            int[] results;
            int[] unlockResults;
            int numRounds;
            Simulate(startCoins, out results, out unlockResults, out numRounds);

            for (int j = 0; j < itemCount; j++)
            {
                avgItems[j] += results[j];
                if (unlockResults[j] > 0)
                {
                    avgUnlock[j] += unlockResults[j];
                    // Runs that never unlock the item are left out of its average, so avgUnlock is
                    // a mean over successful runs only.
                    unlockWins[j]++;
                }
            }
            avgRounds += numRounds;
        }

        for (int i = 0; i < itemCount; i++)
        {
            avgItems[i] /= iters;
            if (unlockWins[i] > 0)
                avgUnlock[i] /= unlockWins[i];
            else
                avgUnlock[i] = 0;
        }
        avgRounds /= iters;

        string outString = "start coins=" + startCoins + "\n";

        outString += "num rounds=" + avgRounds + "\n\n";
        for (int i = 0; i < itemCount; i++)
        {
            SFItemType t = (SFItemType) i;
            string s = t.ToString();
            s += "=" + avgItems[i];
            // An unlock round is printed only when it is above 0 and below the mean run length.
            if (avgUnlock[i] > 0 && avgUnlock[i] < avgRounds)
            {
                s += " unlocked at round " + avgUnlock[i];
            }
            s += "\n";
            outString += s;
        }
        
        Debug.Log(outString);
    }

    /// <summary>
    /// Plays rounds with the same prize draw and shuffle as ResetCake until the token slot is no
    /// longer positive.
    /// </summary>
    void Simulate(int startCoins, out int[] itemResults, out int[] unlockResults, out int numRoundsResult)
    {
        int itemCount = 15;
        int[] items = new int[itemCount];
        // The Tokens slot holds the currency spent per round.
        int coins = (int)SFItemType.Tokens;
        items[coins] = startCoins;

        int[] unlockRounds = new int[items.Length];

        // Simulate
        int numRounds = 0;
        while (items[coins] > 0)
        {
            // Each round costs 10, so 530 coins with no Tokens prizes lasts 53 rounds; Tokens
            // prizes land in this same slot through items[index] and extend the run.
            items[coins] -= 10;
            numRounds++;

            SFCakePrize[] prizes = new SFCakePrize[6];
            prizes[0] = prizes[1] = ZonkPrize;
            SFCakePrize[] rand = RandomPrizes();
            for (int i = 0; i < 4; i++)
                prizes[i + 2] = rand[i];
            
            // Assign prizes to prize templates
            int[] assignment = RandomAssignment();
            int zonkCount = 0;

            // Slots are opened in shuffled order and the round stops at the second zonk, so every
            // non-zonk slot before it counts as won.
            for (int i = 0; i < 6; i++)
            {
                var p = prizes[assignment[i]];
                SFItemType itemType = p.PrizeItem;
                int index = (int)itemType;

                if (itemType == SFItemType.Zonk)
                {
                    zonkCount++;
                    if (zonkCount == 2)
                        break;
                    continue;
                }

                items[index] += p.Quantity;

                var unlockItem =
                    SFShopManager.GetInstance()
                        .UnlockableItems.FirstOrDefault(
                            delegate(SFUnlockableItem x)
                            {
                                return x.UnlocksWithItemType == itemType;
                            });

                // The round is recorded only when the running total equals UnlockQuantity exactly.
                // A quantity that jumps past it records nothing, and a 0 entry means never
                // unlocked.
                if (unlockItem != null && unlockItem.UnlockQuantity == items[index])
                {
                    unlockRounds[index] = numRounds;
                }
            }
        }
        itemResults = items;
        unlockResults = unlockRounds;
        numRoundsResult = numRounds;
    }

    /// <summary>
    /// Generates 6 randomized array indices with no repeats
    /// This is used to randomize the order of the prizes
    /// </summary>
    int[] RandomAssignment()
    {
        int[] assignment = new int[] { 0, 1, 2, 3, 4, 5 };
        int iters = 30;
        for (int i = 0; i < iters; i++)
        {
            // a and b are values read from the array, not positions. Because the array is always a
            // permutation of 0 to 5, they are still valid indices and every swap keeps it a
            // permutation. Range(0, 6) yields 0 through 5.
            int a = assignment[UnityEngine.Random.Range(0, 6)];
            int b = assignment[UnityEngine.Random.Range(0, 6)];
            int temp = assignment[a];
            assignment[a] = assignment[b];
            assignment[b] = temp;
        }
        return assignment;

    }

    /// <summary>
    /// Turns the ChanceMultiplier weights into a cumulative table and draws four prizes
    /// independently. Example: weights 1, 1 and 2 sum to 4 and give cumulative values 0.25, 0.5 and
    /// 1.0, so a draw of 0.3 selects index 1.
    /// </summary>
    SFCakePrize[] RandomPrizes()
    {
        float[] chances = new float[CakePrizes.Length];
        float sum = 0f;
        foreach (var item in CakePrizes)
        {
            sum += item.ChanceMultiplier;
        }
        float multiplier = 1.0f / sum;
        float runningTotal = 0f;
        for (int i = 0; i < CakePrizes.Length; i++)
        {
            runningTotal += CakePrizes[i].ChanceMultiplier * multiplier;
            chances[i] = runningTotal;
        }

        // select prizes with chance
        SFCakePrize[] selectedPrizes = new SFCakePrize[4];
        for (int i = 0; i < selectedPrizes.Length; i++)
        {
            float val = UnityEngine.Random.value;
            for (int j = 0; j < chances.Length; j++)
            {
                // The last-index test catches a draw above the final running total, which float
                // rounding can leave slightly below 1.
                if (val <= chances[j] || j == chances.Length - 1)
                {
                    selectedPrizes[i] = CakePrizes[j];
                    break;
                }
            }
        }

        return selectedPrizes;
    }

    public void OnNotEnoughCoinsCloseButton(bool buy)
    {
        StartCoroutine(SFAnimUtils.CloseWindow(NotEnoughCoinsDialog.transform));
        if (buy)
        {
            // Static fields persist across the scene load that HideCakeGame starts.
            SFStartScreen.GoToShop = true;
	        StartCoroutine(HideCakeGame());
        }
    }
}
