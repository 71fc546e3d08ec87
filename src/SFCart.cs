/*
 * Drives a cart by spinning both wheels with torque, which trigger contacts set. The player
 * entering frees the cart and starts it from AutoSpeed. Speed-change markers retune the speed and
 * can pin the player on with a joint. CartBind markers join the cart to a parent body that gets a
 * two-second torque push. Reset undoes all of this.
 */
using UnityEngine;

public class SFCart : MonoBehaviour {


	public Rigidbody2D Rig;
	public float AutoSpeed;
	public Rigidbody2D Wheel1;
	public Rigidbody2D Wheel2;

	ConstantForce2D c1;
	ConstantForce2D c2;
	float torque;

	FixedJoint2D spring;

	Rigidbody2D _playerRig;

	FixedJoint2D fx;
	Rigidbody2D elevatorRig;

	public AudioSource Aud;

	// Use this for initialization
	void Start () {

		Rig.centerOfMass += new Vector2 (0, -2);
		_playerRig = FindObjectOfType<SFPlayer> ().rig;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if (torque != 0) {
			// Each wheel gets torque only while its angular speed is below ten times AutoSpeed,
			// which caps how fast it spins.
			if (Mathf.Abs(Wheel1.angularVelocity) < Mathf.Abs(AutoSpeed * 10))
			Wheel1.AddTorque (torque * 2.5f);
			if (Mathf.Abs(Wheel2.angularVelocity) < Mathf.Abs(AutoSpeed * 10))
			Wheel2.AddTorque (torque * 2.5f);
			
			if (!Aud.isPlaying) {
				Aud.volume = 1;
				Aud.Play ();
			}
		} else {
			// Without torque the sound fades by 2 volume per second, so from full volume it stops
			// after half a second.
			if(Aud.isPlaying){
				Aud.volume -= Time.deltaTime * 2;
				if(Aud.volume <= 0){
					Aud.Stop();
					Aud.volume = 0;
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D coll){
		// While the player is pinned by the joint, entering and leaving this trigger change
		// nothing.
		if (coll.gameObject.tag == "Player"&&!spring) {
			print ("ENTERED");
			Rig.constraints = RigidbodyConstraints2D.None;
			if(AutoSpeed!=0)torque = -AutoSpeed;
		} else {
			SFCartSpeedChange sc = coll.gameObject.GetComponent<SFCartSpeedChange>();
			if (sc) {
				// Torque uses the old AutoSpeed before NewSpeed is stored; the new value first
				// acts only as the wheel cap.
				torque = -AutoSpeed;
				AutoSpeed = sc.NewSpeed;
				print ("CHANGE CART SPEED");
				if(sc.BindCat && !spring){
					_playerRig.transform.eulerAngles = new Vector3(0,0,transform.eulerAngles.z);
					spring = gameObject.AddComponent<FixedJoint2D>();
					spring.connectedBody = _playerRig;
					spring.anchor += new Vector2(0f,-1.3f);
					spring.autoConfigureConnectedAnchor = false;
					spring.connectedAnchor = new Vector2(0f,-2.3f);
					print ("BOUND CAT TO CART");
				}
				if(!sc.BindCat && spring){
					Destroy(spring);
					print ("UNBOUND CAT");
				}
			}
		}
		if (coll.gameObject.tag == "CartBind") {
			fx =  gameObject.AddComponent<FixedJoint2D>();
			elevatorRig=coll.transform.parent.GetComponent<Rigidbody2D>();
			fx.connectedBody = elevatorRig;
			ConstantForce2D c=elevatorRig.gameObject.AddComponent<ConstantForce2D>();
			c.torque = 1050000;
			Destroy(c,2);
		}
	}
	void OnTriggerExit2D(Collider2D coll){
		if (coll.gameObject.tag == "Player"&&!spring){
			print("LEFT");
			torque = 0;
		}
	}
	public void Reset(){
		if (elevatorRig) {
			elevatorRig.angularVelocity = 0;
		}
		if (fx) {
			Destroy (fx);
		}
		Rig.constraints = RigidbodyConstraints2D.FreezePositionX;
		Rig.velocity = Vector2.zero;
		Rig.angularVelocity = 0;
		Wheel1.angularVelocity = 0;
		Wheel2.angularVelocity = 0;
		torque = 0;
		if (spring) {
			Destroy (spring);
		}
	}
}
