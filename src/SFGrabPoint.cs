using UnityEngine;

/// <summary>
/// This class implements a grabbable object in the game
/// </summary>
public class SFGrabPoint : MonoBehaviour
{
    /// <summary>
    /// The rigidbody that applies physics to the player when atached
    /// </summary>
    public Rigidbody2D rig;

    /// <summary>
    /// The sprite that represents this grab point
    /// </summary>
    public SpriteRenderer spr;

    /// <summary>
    /// The sound played when activating the grab point
    /// </summary>
    public AudioClip ActiveSound;

    /// <summary>
    /// The audio source that plays the sound
    /// </summary>
    public AudioSource AudioSrc;

    /// <summary>
    /// The sprite to be shown when the point is active
    /// </summary>
    public Sprite activeSprite;

    /// <summary>
    /// The sprite to be shown when the point is not active
    /// </summary>
    public Sprite inactiveSprite;

    /// <summary>
    /// Is this grab point active?
    /// </summary>
    public bool IsActive;

    /// <summary>
    /// A reference to the player
    /// </summary>
    public SFPlayer playerscr;

    /// <summary>
    /// The point where the player will zoom in on when attaching attaching
    /// </summary>
    public Transform camPoint;

    /// <summary>
    /// The zoom multiplier for this point
    /// </summary>
    public float ZoomMultiplier = 1f;

    /// <summary>
    /// How much the zoom will happen after this grab point is activated
    /// </summary>
    public float ZoomAfter = 1f;

    /// <summary>
    /// How close the player has to be to this grab point to select it
    /// </summary>
    public float GrabDistance = 10;

    /// <summary>
    /// Its "Active" bool mirrors IsActive and is set only when the state flips.
    /// </summary>
    public Animator Anim;
    public Animator Tutorial;
    /// <summary>
    /// This body is made kinematic on grab and, when Dynamic, follows the player's pulling state.
    /// The lowercase rig is the one handed to the player.
    /// </summary>
    public Rigidbody2D Rig;
    /// <summary>
    /// When true, Rig's kinematic flag tracks playerscr.pulling while this point is out of range.
    /// </summary>
    public bool Dynamic;

    /// <summary>
    /// Find a player
    /// </summary>
    void Start()
    {
        // FixedUpdate uses playerscr without a null check, so the scene must contain an SFPlayer.
        playerscr = FindObjectOfType<SFPlayer>();
    }

    /// <summary>
    /// Update this grab point
    /// </summary>
    void FixedUpdate()
    {
        // Nothing runs until the player has started. When several points are in range, the one
        // whose FixedUpdate runs last this step becomes the active point. A point only clears the
        // reference while it still owns it.
        if (playerscr.Started)
        {
            //Calculate the distance to player
            float distance = (SFPlayer.StaticPlayer.transform.position - transform.position).magnitude;

            //If near enough to become active
            if (distance < GrabDistance)
            {
                //If not already activated
                if (!IsActive)
                {
                    //Change sprite to active
                    spr.sprite = activeSprite;

                    //Play sound
                    AudioSrc.PlayOneShot(ActiveSound);

                    //Set to active
                    IsActive = true;

                    // The sprite, sound and animator change only on the inactive-to-active step,
                    // so the sound plays once per approach.
                    Anim.SetBool("Active", true);
                }

                //Set players active grab point to this point
                playerscr.ActiveGrabPoint = transform;
            }

            //If further than grab distance
            else
            {
                //If this point was active before, change it back
                if (IsActive)
                {
                    //Change sprite to inactive
                    spr.sprite = inactiveSprite;

                    //Set to inactive
                    IsActive = false;

                    Anim.SetBool("Active", false);
                    //Move on in the tutorial
                    if (Tutorial)
                    {
                        // Leaving the range of an active point sets phase 2. Grabbing sets phase
                        // 1.
                        Tutorial.SetInteger("Phase", 2);
                    }
                }

                //If this is the current active grab point
                if (playerscr.ActiveGrabPoint == transform)
                {
                    //Set player point to null
                    playerscr.ActiveGrabPoint = null;
                }

                // Only checked out of range, so in range the kinematic flag keeps whatever it last
                // had.
                if (Dynamic)
                {
                    if (playerscr.pulling)
                    {
                        Rig.isKinematic = true;
                    }
                    else
                    {
                        Rig.isKinematic = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Event called when the mouse is down
    /// </summary>
    void OnMouseDown()
    {
        //If this point is active, the game has started, and enough time has elapsed after a release
        if (IsActive && Time.time - playerscr.release_time > 0.3f && playerscr.Started && Time.timeScale != 0)
        {
            //Grab this point with the player
            SFPlayer.StaticPlayer.GrabPoint(rig, transform);

            //Activate zoom effect
            SFCamera.ZoomMultiplier = ZoomMultiplier;
            SFCamera.zoomPoint = camPoint;
            SFCamera.ZoomAfter = ZoomAfter;

            // The grab makes Rig kinematic whatever Dynamic is. In this class only the Dynamic
            // branch of FixedUpdate clears it again.
            Rig.isKinematic = true;

            //Move on in the tutorial
            if (Tutorial)
            {
                // OnMouseDown only gets here if at least 0.3 s have passed since the last release
                // and the game is not paused (timeScale 0).
                Tutorial.SetInteger("Phase", 1);
            }
        }
    }
}
