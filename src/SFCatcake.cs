/*
 * A collectible cake that picks a random sprite for each of its five parts at start. On the
 * player's first touch it adds one to the UI cake count, triggers the player's eat animation and
 * handling, and increments an achievement. While eating, it moves its local position toward its
 * parent's origin by a fraction of the remaining distance each frame.
 */
using UnityEngine;

public class SFCatcake : MonoBehaviour {

	public SpriteRenderer CupGFX;
	public SpriteRenderer CakeGFX;
	public SpriteRenderer CreamGFX;
	public SpriteRenderer EarsGFX;
	public SpriteRenderer NoseGFX;

	public Sprite[] Cups;
	public Sprite[] Cake;
	public Sprite[] Cream;
	public Sprite[] Ears;
	public Sprite[] Nose;


	public bool eating;

	// Use this for initialization
	void Start () {
		// Integer Random.Range excludes the upper bound, so every index is valid; an empty array
		// throws.
		CupGFX.sprite = Cups [Random.Range (0, Cups.Length)];
		CakeGFX.sprite = Cake [Random.Range (0, Cake.Length)];
		CreamGFX.sprite = Cream [Random.Range (0, Cream.Length)];
		EarsGFX.sprite = Ears [Random.Range (0, Ears.Length)];
		NoseGFX.sprite = Nose [Random.Range (0, Nose.Length)];
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (eating) {
			transform.localPosition -= transform.localPosition * Time.deltaTime * 5; 
		}
	}

	void OnTriggerEnter2D(Collider2D coll){
		if (!eating) {
			if(coll.gameObject.tag =="Player"){
				FindObjectOfType<SFUI> ().UpdateUICake (1);
				coll.gameObject.GetComponent<Animator> ().SetTrigger ("Eat");
				coll.gameObject.GetComponent<SFPlayer> ().EatCake (gameObject);
				eating = true;

				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("catcake");
			}
		}
	}
}
