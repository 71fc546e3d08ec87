/*
 * Runs the player character of a slingshot level: it latches onto grab points, is pulled back by
 * touch, and is flung toward the point on release. Start builds the trail, 40 aim dots, the free
 * tail and the UI. GrabPoint swaps the free tail for a grab tail on a spring joint. OnMouseDrag
 * sets pulling, FixedUpdate steers the body toward the finger and charges power, OnMouseUp sets
 * released, and FixedUpdate then pushes for 0.2 seconds before restoring physics and respawning
 * the tail. LateUpdate turns falling below y -40 or idling too long into a revive dialog that may
 * call Revive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using KochavaUnity;

public class SFPlayer : MonoBehaviour
{
    public Animator anim;

    public Transform[] tailParts;
    public Transform[] tailFills;

    public AudioSource SoundSource;
    public AudioSource VoiceSource;
    public AudioSource UISource;
    public AudioClip[] LandSound;
    /// <summary>
    /// Time.time of the last landing or hit sound; further collision sounds wait until half a
    /// second has passed since it.
    /// </summary>
    private float LandSoundTime;
    public AudioClip[] ReleaseSound;
    public AudioClip[] HitVoice;
    public AudioClip[] AngryVoice;
    public AudioClip Munch;
    public AudioClip WinMusic;
    public AudioClip GrabSound;
    public AudioClip LoseMusic;

    public Transform HitEffect;

    public Transform CurrentTrail;

    public AudioClip[] FlyVoice;
    public AudioClip[] StretchVoice;
    public AudioClip[] FallVoice;

    /// <summary>
    /// Set when the player drops below y -40, so the fall dialog opens once and hit voices stay
    /// quiet; Revive clears it.
    /// </summary>
    private Boolean _fell;

    public AudioSource StretchSource;
    public Transform TailParent;
    public Transform GrabTailParent;
    public Transform GrabTailMid;
    public Transform GrabTailEnd;
    public SpringJoint2D GrabJoint;
    public Transform grabbed;
    public Transform grabbed_visual;
    public Image power_img;
    /// <summary>
    /// Launch strength, eased toward (min(distance, 7) - 3) / 4 while pulling, so it ranges from
    /// -0.75 to 1. It scales the launch force, the final launch speed, the stretch pitch and the
    /// spacing of the aim dots.
    /// </summary>
    float power;

    public Rigidbody2D rig;
    public CircleCollider2D grabcol;

    public Transform pref_tail;

    public bool PhysXTail;
    public Transform PhysX_Tail;
    public Rigidbody PhysX_anchor;

    public static SFPlayer StaticPlayer;

    public GameObject indicators_parent;
    public Transform Indicator;
    /// <summary>
    /// The scene Indicator plus 39 clones, 40 in all, matching the 40 points drawn by the debug and
    /// line-renderer paths.
    /// </summary>
    private Transform[] _indicators;
    public bool indicators_visible;
    public bool indicators_debug;

    /// <summary>
    /// Step between aim dots: launch direction times power times 3.
    /// </summary>
    Vector2 fr;

    float tailAngle;

    public bool pulling;

    /// <summary>
    /// Rigidbody settings captured in Start and restored after each launch, because pulling sets
    /// gravity to 0 and drag to 10.
    /// </summary>
    float grav;
    float drag;
    float adrag;

    /// <summary>
    /// True from finger lift until the 0.2 seconds of launch force have been applied; release_time
    /// holds Time.time of the lift.
    /// </summary>
    bool released;
    public float release_time;

    /// <summary>
    /// Collider of the held grab point, disabled while held and re-enabled after the launch.
    /// </summary>
    CircleCollider2D grabpointcol;
    /// <summary>
    /// Free rigidbody moved to the grab point's position on release and connected to GrabJoint in
    /// its place; it is detached from the player in Start.
    /// </summary>
    public Rigidbody2D dummy_grab_point;
    public Transform ActiveGrabPoint;

    /// <summary>
    /// Seconds spent idle. Pulling, launching, moving, or entering a NoTimeoutZone all reset it to
    /// 0.
    /// </summary>
    private float _losingTime = 0;
    private Boolean _losingVoice = false;

    /// <summary>
    /// Time.time of the last cake. Hit, expression and jump animations are skipped for 1 to 2
    /// seconds after it.
    /// </summary>
    public float EatTime;
    public Transform UI;
    private SFUI _ui;
    private Animator _uiAnim;

    public Transform CakeDummy;

    [HideInInspector]
    public bool Started;

    /// <summary>
    /// Inside a TimeoutZone the idle rule is stricter (speed under 4, 1.5 seconds). Inside a
    /// NoTimeoutZone, or once the level has ended, the idle check is off.
    /// </summary>
    private bool _timeOutZone;
    private bool _noTimeOutZone;
    private bool _levelEnded;
    public LineRenderer LineRen;
    public bool LineIndicators;

    public SFShopManager ShopManagerPrefab;
    public SFAudioHelper AudioHelperPrefab;

    /// <summary>
    /// Creates the shop manager and audio helper if neither exists yet, because Start calls
    /// GetInstance on both.
    /// </summary>
    public void Awake()
    {
        if(SFShopManager.GetInstance() == null)
        {
            Instantiate(ShopManagerPrefab);
        }
        if (SFAudioHelper.GetInstance() == null)
        {
            Instantiate(AudioHelperPrefab);
        }
    }

    private SFTrail _currentTrail;
    private bool _trajectoryEnabled;
	void Start () {
	    SFAudioHelper.GetInstance().ChangeMusic(SFShopManager.GetInstance().Worlds[SFWorld.CurrentWorld].WorldMusic);
        SFAudioHelper.GetInstance().AudioFix();
        SFAppMetrica.Instance.ReportEvent("PlayedLevel_" + SFWorld.CurrentWorld + "_" + SFWorld.CurrentLevel);
        
        // The first activated trail unlockable chooses the trail prefab by its Index.
        var trailItem = SFShopManager.GetInstance().UnlockableItems.FirstOrDefault(x => x.UnlockableType == SFUnlockableItemType.Trail && x.Activated);
        var trail = SFShopManager.GetInstance().Trails[trailItem.Index];
        var tr = Instantiate(trail, transform.position, transform.rotation);
        tr.parent = transform;
        _currentTrail = tr.GetComponent<SFTrail>();
        // The trail stays off until a release activates it; collisions and grabs switch it off
        // again.
        _currentTrail.Deactivate();


        var indicatorsTmp = new List<Transform>();
        indicatorsTmp.Add(Indicator);
        // Starts at 1 because slot 0 is the scene Indicator itself.
        for (int i = 1; i < 40; i++)
        {
            var indicator = Instantiate(Indicator);
            indicator.SetParent(Indicator.parent,true);
            indicatorsTmp.Add(indicator);
        }
        _indicators = indicatorsTmp.ToArray();

        StaticPlayer = this;
        grav = rig.gravityScale;
        drag = rig.drag;
        adrag = rig.angularDrag;

	    // Two tail variants: a 2D tail hinged to the body, or a 3D tail on a character joint
	    // parented to PhysX_anchor. FixedUpdate repeats the same build when it respawns the tail
	    // after each launch.
	    if (!PhysXTail)
	    {
            TailParent = Instantiate(pref_tail, GrabTailParent.position, GrabTailParent.rotation);
            TailParent.parent = transform;
            TailParent.GetComponent<HingeJoint2D>().connectedBody = rig;
            var tail = TailParent.GetComponent<SFTail>();
            tailParts = tail.tailParts;
	        tailFills = tail.tailFills;
	    }
	    else
	    {
	        TailParent = Instantiate(PhysX_Tail, PhysX_anchor.position, PhysX_anchor.rotation);
	        TailParent.GetComponent<CharacterJoint>().connectedBody = PhysX_anchor;
            TailParent.parent = PhysX_anchor.transform;
            var tail = TailParent.GetComponent<SFTail>();
            tailParts = tail.tailParts;
            tailFills = tail.tailFills;
	    }

        // The grab tail is active only while ReplaceSkin runs, then stays hidden until GrabPoint
        // shows it.
        GrabTailParent.gameObject.SetActive(true);
        var skin = GetComponent<SFSkinReplacer>();
        skin.ReplaceSkin();
        GrabTailParent.gameObject.SetActive(false);

        // Detached so the aim dots and the dummy grab point keep world positions rather than
        // moving with the body.
        indicators_parent.transform.parent = null;
        dummy_grab_point.transform.parent = null;
        _losingTime = 0;

        var ui = Instantiate(this.UI, Vector3.zero, UI.rotation);
        _ui = ui.GetComponent<SFUI>();
        _uiAnim = ui.GetComponent<Animator>();
        // Of the consumables, only Trajectory changes anything here: it switches the full 40-dot
        // preview.
        _ui.OnConsumableActivatedAction = OnConsumableActivated;
	}

    void OnConsumableActivated(SFItemType ItemType, bool activated)
    {
        if (ItemType == SFItemType.Trajectory)
        {
            _trajectoryEnabled = activated;
        }
    }

	void OnCollisionEnter2D(Collision2D coll)
	{
		// Impact speed divided by 10; a speed of 5 gives 0.5. That value sets the bounce layer
		// weight and the sound volume (capped at 1). A sound needs more than 0.3, a hit voice more
		// than 1. At speed 16 the voice pitch is 0.8 to 0.9 plus 0.2.
		float relativeVelocity = coll.relativeVelocity.magnitude / 10f;
		anim.SetLayerWeight(1, relativeVelocity);

		anim.SetTrigger("Bounce");

	    _currentTrail.Deactivate();
        
        if (relativeVelocity > 0.3 && LandSoundTime < Time.time - 0.5f) {
			SoundSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            SoundSource.PlayOneShot(LandSound[UnityEngine.Random.Range(0, LandSound.Length)], Mathf.Min(relativeVelocity, 1));
			LandSoundTime = Time.time;

            if (relativeVelocity > 1 && !_fell){
				VoiceSource.Stop();
				VoiceSource.pitch = UnityEngine.Random.Range(0.8f, 0.9f) + (relativeVelocity - 1) / 3;
                VoiceSource.PlayOneShot(HitVoice[UnityEngine.Random.Range(0, HitVoice.Length)], 1f);
				LandSoundTime = Time.time;

                // The Hit animation is skipped within a second of eating.
                if (EatTime + 1 < Time.time) {
					anim.SetTrigger("Hit");
				}

                var hit_effect = Instantiate(HitEffect, coll.contacts[0].point, HitEffect.rotation);
				Destroy(hit_effect.gameObject, 2);
			}
		}
	}

	/// <summary>
	/// Opens the lose screen, with retry stored on the UI. The time scale is set back to 1 because
	/// the revive dialogs may have set it to 0.
	/// </summary>
	public void Exit(Boolean retry = false)
	{
	    _ui.Retry = retry;
        StartCoroutine(SFAnimUtils.CloseWindow(_ui.PauseButton.transform, 1f, true));
        _uiAnim.SetTrigger("OnLose");
        _ui.Lost = true;
	    Time.timeScale = 1;
	}

	void LateUpdate() {
		// Put tail to its place
		UpdateTail();

        // UI
		if (pulling) {
			// Points from the grab point to the body; ShowIndicators draws the dots the opposite
			// way, along the launch.
			Vector2 force = transform.position - grabbed.position;
			ShowIndicators(force.normalized);
		}

        // While the fall dialog is open, KeepSteady pins the body in place; the coroutine is
        // stopped when the player answers.
        if (transform.position.y < -40 && !_fell && !_ui.Lost)
        {
            _fell = true;
            _ui.ShowUI(true, false);
            Coroutine cor = StartCoroutine(KeepSteady());

            _ui.ReviveDialog.Show(delegate(bool result)
            {
                StopCoroutine(cor);
                if (!result)
                {
                    VoiceSource.pitch = 1f;
                    VoiceSource.PlayOneShot(FallVoice[UnityEngine.Random.Range(0, FallVoice.Length)], 1.0f);
                    SFAudioHelper.GetInstance().PauseMusic();
                    _uiAnim.SetTrigger("OnFall");
                    _ui.Lost = true;
                }
                else
                {
                    Revive();
                }
            });
        }
		// Idle voice
		if (grabbed == null && !_noTimeOutZone && !_levelEnded) {
                if (!_timeOutZone)
                {
                    if (rig.velocity.magnitude < 1f && ActiveGrabPoint == null && Started)
                    {
                        anim.SetBool("TimeOut", true);
                        if (!_losingVoice && _losingTime > 0.5f)
                        {
                            VoiceSource.PlayOneShot(AngryVoice[UnityEngine.Random.Range(0, AngryVoice.Length)], 1.0f);
                            _losingVoice = true;
                        }
                        _losingTime += Time.deltaTime;

                        if (_losingTime > 3 && !_ui.Lost)
                        {
                            _ui.ShowUI(true, false);
                            // A time scale of 0 freezes play under the dialog. Only the revive
                            // answer sets it back to 1.
                            Time.timeScale = 0;
                            _ui.ReviveDialog.Show(delegate(bool result)
                            {
                                if (!result)
                                {
                                    _uiAnim.SetTrigger("OnLose");
                                    StartCoroutine(SFAnimUtils.CloseWindow(_ui.PauseButton.transform, 1f, true));
                                    _ui.aud.PlayOneShot(LoseMusic, 1.0f);
                                    _ui.Lost = true;
                                }
                                else
                                {
                                    Time.timeScale = 1;
                                    Revive();
                                }
                            });
                        }
                    }
                    else
                    {
                        // Any movement resets the timer, the animation flag and the one-shot
                        // voice.
                        _losingTime = 0;
                        anim.SetBool("TimeOut", false);
                        _losingVoice = false;
                    }
                }
                else
                {
                    // Same flow as the normal idle check, but any speed under 4 counts as idle and
                    // the dialog opens at 1.5 seconds.
                    if (rig.velocity.magnitude < 4f && ActiveGrabPoint == null && Started)
                    {
                        anim.SetBool("TimeOut", true);
                        if (!_losingVoice && _losingTime > 0.5f)
                        {
                            VoiceSource.PlayOneShot(AngryVoice[UnityEngine.Random.Range(0, AngryVoice.Length)], 1.0f);
                            _losingVoice = true;
                        }
                        _losingTime += Time.deltaTime;

                        if (_losingTime > 1.5 && !_ui.Lost)
                        {
                            _ui.ShowUI(true, false);
                            Time.timeScale = 0;
                            _ui.ReviveDialog.Show(delegate(bool result)
                            {
                                if (!result)
                                {
                                    _uiAnim.SetTrigger("OnLose");
                                    SFAudioHelper.GetInstance().PauseMusic();
                                    StartCoroutine(SFAnimUtils.CloseWindow(_ui.PauseButton.transform, 1f, true));
                                    SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(LoseMusic);
                                    _ui.Lost = true;
                                }
                                else
                                {
                                    Time.timeScale = 1;
                                    Revive();
                                }
                            });
                        }
                    }
                    else
                    {
                        _losingTime = 0;
                        anim.SetBool("TimeOut", false);
                        _losingVoice = false;
                    }
                }
            }
	}

    void FixedUpdate()
    {
        // Stretching back
        if (pulling)
        {
            _losingTime = 0;
            // Layer 8 while pulling; layer 11 is restored after the launch.
            gameObject.layer = 8; //Not interractable
            rig.drag = 10;
            rig.angularDrag = 5;		
            rig.gravityScale = 0;

            Vector2 point = Input.mousePosition;

            // With no touches the method returns before steering, so mouse position alone never
            // moves the body. This return also skips the release block for this step.
            if (Input.touchCount == 0) return;

            // Keeps following the first finger that touched. If that finger is gone, the first
            // current touch is used instead.
            if (fingerId == -1)
                fingerId = Input.touches[0].fingerId;

            var touches = Input.touches;
            var touchId = Array.FindIndex(touches, delegate(Touch x)
                                                   {
                                                       return x.fingerId == fingerId;
                                                   });
            if(touchId == -1) touchId = 0;
            var touch = touches[touchId];
            point = touch.position;

            // The depth passed is the camera's distance to the z = 0 plane, so the touch maps onto
            // that plane.
            var pos = Camera.main.ScreenToWorldPoint(new Vector3(point.x, point.y,
                -Camera.main.transform.position.z));
            var dist = (pos - grabbed.position).magnitude;
            // The body follows at half the finger's distance from the grab point, capped at 7. A
            // finger 10 units away gives 5; beyond 14 it stays at 7.
            pos = grabbed.position + (pos - grabbed.position).normalized * Mathf.Min(dist / 2f , 7f);

            // Velocity is set rather than force added, closing the gap within roughly one fiftieth
            // of a second.
            rig.velocity = (pos - transform.position) * 50;
                
            float dis = (transform.position - grabbed.position).magnitude;
            // Pulled 7 away gives a target of 1, 5 gives 0.5, 3 gives 0. Each physics step moves
            // power 20% of the way to the target.
            power = Mathf.Lerp(power, (Mathf.Min(dis, 7f) - 3f) / 4f, 0.2f);

            if (!StretchSource.isPlaying)
            {
                StretchSource.Play();
                VoiceSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                VoiceSource.PlayOneShot(StretchVoice[UnityEngine.Random.Range(0, StretchVoice.Length)], 1f);
            }

            // Stretch pitch rises from 0.8 at power 0 to 1.3 at power 1.
            StretchSource.pitch = 0.8f + power / 2f;
        }

        if (released)
        {
            // indicators_visible acts as a one-shot flag: release sound and cleanup run on the
            // first step after release. They run only if the dots were showing, which requires
            // power above 1/6.
            if (indicators_visible)
            {
                indicators_parent.SetActive(false);
                indicators_visible = false;
                SoundSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                SoundSource.PlayOneShot(ReleaseSound[UnityEngine.Random.Range(0, ReleaseSound.Length)], 1f);
                StretchSource.Stop();
                if (LineRen.enabled)
                {
                    LineRen.enabled = false;
                }

                _currentTrail.Activate();
            }

            // For 0.2 seconds, each step pushes toward grabbed (now the dummy at the old grab
            // point) with 1600 times power.
            if (Time.time - release_time < 0.2f) {
				rig.AddForce( (grabbed.position - transform.position).normalized * power * 1600);
			}
			else {
				gameObject.layer = 11; //Interractable
				released = false;
				pulling = false;
				
				// Clearing grabbed stops the grab-tail math in UpdateTail and lets the idle check
				// run again.
				grabbed = null;
				
				rig.drag = drag;
				rig.angularDrag = adrag;		
				rig.gravityScale = grav;

				VoiceSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                VoiceSource.PlayOneShot(FlyVoice[UnityEngine.Random.Range(0, FlyVoice.Length)], 1f);

                // Shared launch counter; Revive decrements it.
                SFUI._timesGrabbed++;

				// Respawn tail
				if (!PhysXTail) {
					TailParent = Instantiate(pref_tail, GrabTailParent.position, GrabTailParent.rotation);
					TailParent.parent = transform;
                    TailParent.GetComponent<HingeJoint2D>().connectedBody = rig;

					var tail = TailParent.GetComponent<SFTail>();
					tailParts = tail.tailParts;
					tailFills = tail.tailFills;
				}
				else {
					TailParent = Instantiate(PhysX_Tail, PhysX_anchor.position, PhysX_anchor.rotation);
					TailParent.GetComponent<CharacterJoint>().connectedBody = PhysX_anchor;
					TailParent.parent = PhysX_anchor.transform;

					var tail = TailParent.GetComponent<SFTail>();
					tailParts = tail.tailParts;
					tailFills = tail.tailFills;
				}
				
				var skin = GetComponent<SFSkinReplacer>();
				skin.ReplaceSkin();

				GrabTailParent.gameObject.SetActive(false);
                
				GrabJoint.enabled = false;

                if (EatTime + 2 < Time.time) {
					anim.SetInteger("Expression", -1);
				}

				grabcol.enabled = false;
				grabpointcol.enabled = true;

				// Spin opposite to horizontal speed: vx 0.5 gives -100, and anything beyond ±1 is
				// clamped to ±200.
				rig.angularVelocity = Mathf.Clamp(-rig.velocity.x * 200, -200, 200);
                if (EatTime + 2 < Time.time) {
					anim.SetTrigger("Jump");
				}

				// Final speed is 30 times power, so 30 at full power. A negative power reverses
				// the direction.
				rig.velocity = rig.velocity.normalized * 30 * power;

			    _losingTime = 0;
			}
		}
    }

	/// <summary>
	/// Free flight stretches each tail fill toward the next tail part; while grabbed, it aims and
	/// stretches the grab tail at the grab point.
	/// </summary>
	void UpdateTail() {
		// There is nothing to follow -- tail going straight
		if (grabbed == null) {
			// origin is basically 0.25f
			float originX = 0.25f;
			for (int i = 0; i < tailParts.Length - 1; i++) {

				// A fill reaches the next part's local x from 0.25. With the next part at 0.75 the
				// scale is 1.5. The loop stops one short because each fill reads the next part.
				tailFills[i].localScale = new Vector3(1 + tailParts[i + 1].localPosition.x - originX, 1f, 1f);
			}
		}
		else {
			// some scary math over here
			tailAngle = Vector2.Angle(new Vector2(1f, 0f), grabbed_visual.position - GrabTailMid.position);
			if (grabbed_visual.position.y < GrabTailMid.position.y) {
				tailAngle = -tailAngle;
			}

			GrabTailEnd.eulerAngles = new Vector3(0f, 0f, tailAngle);
			GrabTailMid.eulerAngles = new Vector3(0f, 0f, tailAngle);
			GrabTailEnd.position = grabbed_visual.position;

			float width = 0.51f;		// MAGIC. :D
			// The segment length minus 0.32 is multiplied by the 0.51 width factor to get the
			// middle piece's x scale.
			float distance = (GrabTailEnd.position - GrabTailMid.position).magnitude - 0.32f;		
			
			GrabTailMid.localScale = new Vector3(width * distance, 1f, 1f);
		}
	}


    Transform _lastGrabPoint;
	public void GrabPoint(Rigidbody2D r, Transform tr) {
		// After the free tail is destroyed below, Unity compares TailParent as null. Further grabs
		// are ignored until the launch respawns a tail.
		if (TailParent == null) return;

	    _lastGrabPoint = tr;

		// Grab point
		GrabJoint.connectedBody = tr.GetComponent<Rigidbody2D>();
		
		// Remove current tail
		Destroy(TailParent.gameObject);
		
		// Show grab tail
		GrabTailParent.gameObject.SetActive(true);
		GrabJoint.enabled = true;
		
		grabbed = tr;
		grabbed_visual = tr;
		
		// Happy animation when catch
		anim.SetInteger("Expression", 1);
		
		grabcol.enabled = true;
		grabpointcol = grabbed.GetComponent<CircleCollider2D>();
		grabpointcol.enabled = false;
		
		rig.drag = 0.2f;
		rig.angularDrag = 1;		
		rig.gravityScale = grav;

        // Cancels any slow motion from TimeScaleAdjust.
        Time.timeScale = 1;
        SoundSource.PlayOneShot(GrabSound, 1f);
        _ui.NotifyCatStateChanged(SFCatState.Grabbed);

	    _currentTrail.Deactivate();

	    // Starts tracking full turns around this grab point.
	    StartCoroutine(DetectFullCircle());
	}


	void OnMouseDrag() {
        // Pulling starts only while holding a point and while the game is not frozen.
        if (grabbed && Time.timeScale != 0)
        {
            _ui.NotifyCatStateChanged(SFCatState.Pulled);
            pulling = true;
            // Grimace animation when pull
            if (EatTime + 2 < Time.time)
            {
                anim.SetInteger("Expression", 2);
            }
        }
	}

	/// <summary>
	/// -1 means no finger is latched yet.
	/// </summary>
	int fingerId = -1;
	void OnMouseUp ()
	{
	    fingerId = -1;
		if (pulling) {
		    SFPlatformAchievementsManager.GetInstance().IncrementAchievement("catapult");
			rig.drag = 0f;
			pulling = false;
			
			released = true;
			release_time = Time.time;
			
			// Little hack to apply normal angle to launch
			dummy_grab_point.transform.position = grabbed.position;
			GrabJoint.connectedBody = dummy_grab_point;
			grabbed = dummy_grab_point.transform;

			// Clears the velocity left from finger steering, so the launch comes only from the
			// added force.
			rig.velocity = Vector2.zero;

		    _currentTrail.Activate();
            _ui.NotifyCatStateChanged(SFCatState.Released);
		}
	}


    /// <summary>
    /// Dot i sits at the grab point minus fr times (i + 1), dropped by 0.075 × (i + 2)². Dot 0
    /// drops 0.3 and dot 9 drops 9.075, giving an arc. The dots show when fr exceeds 0.5.
    /// </summary>
    void ShowIndicators(Vector2 force) {
		fr = force.normalized * power * 3f;
		
		// Hide indicators if nothing to show
		if ((force.normalized * power * 3f).magnitude > 0.5f) {
			if (!indicators_visible) {
				indicators_parent.SetActive(true);
				indicators_visible = true;
			}
		}
		else {
			if (indicators_visible) {
				indicators_parent.SetActive(false);
				indicators_visible = false;
			}
		}

		float movementMultiplier = 0.075f;
		for (int i = 0; i < _indicators.Length; i++) {			
			float decay = movementMultiplier * (i + 2) * (i + 2);
			_indicators[i].transform.position = grabbed.position + new Vector3(-fr.x * (i + 1), -fr.y * (i + 1) - decay, 0);


		    if (!_trajectoryEnabled)
		    {
                // Without the trajectory consumable, only the first 6 dots show, each 7.5% smaller
                // than the last (dot 5 at 0.625 scale).
                if (i < 6)
                {
                    _indicators[i].localScale = new Vector3(1 * (1 - 0.075f * i), 1 * (1 - 0.075f * i), 1 * (1 - 0.075f * i));
                }
                else
                {
                    _indicators[i].gameObject.SetActive(false);
                }
		    }
		    else
		    {
                _indicators[i].gameObject.SetActive(true); 
		    }
		    
		}
		
		// Draws the same 40-point curve in the editor, shading it from green to red.
		if (indicators_debug) {
			Vector3[] points = new Vector3[40];
			for (int i = 0; i < points.Length; i++) {
				float decay = movementMultiplier * (i + 2) * (i + 2);
				points[i] = grabbed.position + new Vector3(-fr.x * (i + 1), -fr.y * (i + 1) - decay, 0);			
				
				if (i > 0) {
					Debug.DrawLine(points[i], points[i - 1], Color.Lerp(Color.green, Color.red, 1f * i / points.Length));
				}
			}
		}

        // Feeds the same curve to the line renderer; the release step in FixedUpdate turns it off.
        if (LineIndicators)
        {
            if (!LineRen.enabled)
            {
                LineRen.enabled = true;
            }

            Vector3[] points = new Vector3[40];
            for (int i = 0; i < points.Length; i++)
            {
                float decay = movementMultiplier * (i + 2) * (i + 2);
                points[i] = grabbed.position + new Vector3(-fr.x * (i + 1), -fr.y * (i + 1) - decay, 0);
                LineRen.SetPositions(points);
            }
        }

        
	}

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (_levelEnded) return;

        if (coll.gameObject.tag == "LevelEnd")
        {
            var levelEnd = coll.gameObject.GetComponent<SFLevelEnd>();
            // With a NextLevelTest target, the player and camera are teleported there instead of
            // winning.
            if (levelEnd.NextLevelTest != null)
            {
                transform.position = levelEnd.NextLevelTest.position;
                rig.velocity = Vector2.zero;
                Camera.main.transform.position = new Vector3(levelEnd.NextLevelTest.position.x, levelEnd.NextLevelTest.position.y, Camera.main.transform.position.z);
            }
            else
            {
                _ui.ShowUI(true, true);
                _ui.StartWinAnimation();
                anim.SetBool("Happy", true);
                StartCoroutine(SFAnimUtils.CloseWindow(_ui.PauseButton.transform, 1f, true));
                SFAudioHelper.GetInstance().PauseMusic();
                SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(WinMusic);
                
                if (SFUI.grab >= 1) {
                    SFPlatformAchievementsManager.GetInstance().IncrementAchievement("leftovers");
                }

			    // After a one-second delay, KeepSteady holds the character in place for the win
			    // animation.
			    SFAnimUtils.GetInstance().ExecuteDelayed(delegate
			    {
                    StartCoroutine(KeepSteady());
			    },1f);

                //Tutorial passed
                if (SFWorld.CurrentWorld == 0 && SFWorld.CurrentLevel == 0 && PlayerPrefs.GetInt("sent_tutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("sent_tutorial", 1);
                    Tracker.SendEvent(new KochavaEvent(KochavaEventType.TutorialComplete) { name = "Tutorial" });
                }

                //First world complete
                if (SFWorld.CurrentWorld == 0 && SFWorld.CurrentLevel == 9 && PlayerPrefs.GetInt("sent_world", 0) == 0)
                {
                    PlayerPrefs.SetInt("sent_world", 1);
                    Tracker.SendEvent(new KochavaEvent(KochavaEventType.LevelComplete) { name = "Happy Forest" });
                }

                // The win plays in slow motion at 0.2 speed; _levelEnded blocks further triggers
                // and idle checks.
                Time.timeScale = 0.2f;
                coll.gameObject.GetComponent<Animator>().SetTrigger("OnActivate");
                _levelEnded = true;
            }

        }
        else if (coll.gameObject.tag == "TimeoutZone")
        {
            _timeOutZone = true;
            Debug.Log("Entered Timeout Trigger");
        }
        else if (coll.gameObject.tag == "NoTimeoutZone")
        {
            _noTimeOutZone = true;
            _losingTime = 0;
            anim.SetBool("TimeOut", false);
            Debug.Log("Entered No Timeout Trigger");
        }
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "TimeoutZone")
        {
            _timeOutZone = false;
            Debug.Log("Left Timeout Trigger");
        }
        else if (coll.gameObject.tag == "NoTimeoutZone")
        {
            _noTimeOutZone = false;
            Debug.Log("Left No Timeout Trigger");
        }
    }

    /// <summary>
    /// Slow motion applies only in free flight; while holding a point, time runs at normal speed.
    /// </summary>
    void TimeScaleAdjust(float value)
    {
        if (grabbed == null)
        {
            Time.timeScale = value;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    
    public void EatCake(GameObject cake)
    {
        // The cake follows CakeDummy until it is destroyed 0.25 seconds later.
        cake.transform.parent = CakeDummy;
        Destroy(cake, 0.25f);
        EatTime = Time.time;
        VoiceSource.PlayOneShot(Munch,1f);
    }

	/// <summary>
	/// Does nothing without a previous grab point. Otherwise it moves the body onto that point,
	/// grabs it again, and runs every SFReviveRestorer in the scene.
	/// </summary>
	void Revive()
	{
	    if (_lastGrabPoint != null)
	    {
            if (_currentTrail != null)
            {
                _currentTrail.Deactivate();
            }
            transform.position = _lastGrabPoint.position;
            GrabPoint(null, _lastGrabPoint);
            anim.SetBool("TimeOut", false);
            _fell = false;
            var restorers = FindObjectsOfType<SFReviveRestorer>();
            foreach (var restorer in restorers)
            {
                restorer.Restore();
            }

            // Undoes the launch count that FixedUpdate added.
            SFUI._timesGrabbed--;
            Time.timeScale = 1f;
        }
	}

    /// <summary>
    /// Loops until stopped or until this object is destroyed, resetting the position and velocity
    /// every frame.
    /// </summary>
    IEnumerator KeepSteady()
    {
        var pos = transform.position;
        while (true)
        {
            transform.position = pos;
            rig.velocity = new Vector2(0f, 0f);
            yield return null;
        }
    }

    /// <summary>
    /// Adds up the signed change in the body's angle around the grab point each frame.
    /// Mathf.DeltaAngle returns the shortest step (-180 to 180), so crossing ±180 does not jump.
    /// More than one full turn either way counts toward the achievement; a pull or release ends the
    /// tracking.
    /// </summary>
    IEnumerator DetectFullCircle()
    {
        if (_lastGrabPoint == null) yield break;
        var first = true;
        float lastAngle = 0;
        float totalAngle = 0;
        while (true)
        {
            var dif = transform.position - _lastGrabPoint.transform.position;
            dif.Normalize();
            float angle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
            if (first)
            {
                lastAngle = angle;
                first = false;
                // The first pass only records the start angle and loops straight back without
                // waiting for a frame.
                continue;
            }
            var deltaAngle = Mathf.DeltaAngle(lastAngle, angle);
            totalAngle += deltaAngle;
            if (totalAngle > 360 || totalAngle < -360)
            {
                SFPlatformAchievementsManager.GetInstance().IncrementAchievement("gymnasticat");
                break;
            }
            if(pulling) break;
            lastAngle = angle;
            if (!grabbed)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Called when the player hits a trap. It does nothing once the level is won or lost; otherwise
    /// it freezes time and offers revive.
    /// </summary>
    public void LoseTrap()
    {
        if (_levelEnded) return;
        if (_ui.Lost) return;

        _ui.ShowUI(true, false);
        Time.timeScale = 0;
        VoiceSource.PlayOneShot(AngryVoice[UnityEngine.Random.Range(0, AngryVoice.Length)], 1.0f);
        _ui.ReviveDialog.Show(delegate(bool result)
        {
            if (!result)
            {
                _uiAnim.SetTrigger("OnLose");
                SFAudioHelper.GetInstance().PauseMusic();
                _ui.PauseButton.gameObject.SetActive(false);
                SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(LoseMusic);
                _ui.Lost = true;
            }
            else
            {
                Revive();
            }
        });
    }
}
