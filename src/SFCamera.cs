/*
 * Follows the player with a camera: nothing moves until the first mouse press. After that, each
 * late frame eases toward the player, or toward the static zoomPoint while the player is grabbed,
 * and clamps the camera's height at yborder.
 */
using UnityEngine;

public class SFCamera : MonoBehaviour {
	Transform player;
	Rigidbody2D plrig;
	SFPlayer playerscr;
	public float yborder = -10;
	public Transform Listener;

	public Camera MapCam;
	public static Transform zoomPoint;

	public bool Started;
	public static float ZoomMultiplier = 1;
	public static float ZoomAfter = 1;

	// Use this for initialization
	void Start () {
		playerscr = FindObjectOfType<SFPlayer> ();
		player = FindObjectOfType<SFPlayer> ().transform;
		plrig = player.GetComponent<Rigidbody2D> ();
		RenderMap ();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (Started == false) {
		
			if (Input.GetMouseButtonDown (0)) {
				Started = true;
				transform.position = new Vector3 (player.position.x, player.position.y, -50);
			}
		
	} else {
		Listener.position = new Vector3(Listener.position.x,Listener.position.y, -5);
		if (!playerscr.grabbed) {
				if (Time.timeScale < 1) {
					transform.position = Vector3.Lerp (transform.position, new Vector3 (player.position.x, player.position.y, -20 * ZoomAfter), Time.deltaTime * 5f);	
				} else {
					// At normal time scale the target leads the player by half its velocity and
					// backs off with speed: at velocity (6,8), magnitude 10, it sits 3 and 4 units
					// ahead at depth -30 times ZoomAfter.
					transform.position = Vector3.Lerp (transform.position, new Vector3 (player.position.x + plrig.velocity.x / 2, player.position.y + plrig.velocity.y / 2, (-25 - plrig.velocity.magnitude / 2) * ZoomAfter), Time.deltaTime * 2f);	
				}
		} else {
				if(playerscr.pulling == true) {
				
					// zoomPoint is never set here and must be assigned before grabbed becomes
					// true.
					transform.position = Vector3.Lerp (transform.position, new Vector3 (zoomPoint.position.x, zoomPoint.position.y, -40 * ZoomMultiplier), Time.deltaTime * 2f);	
			
				}else {
					transform.position = Vector3.Lerp (transform.position, new Vector3 (zoomPoint.position.x, zoomPoint.position.y, - 25 * ZoomMultiplier), Time.deltaTime * 2f);	
				}
		}
			
			if(transform.position.y < yborder){
				transform.position = new Vector3(transform.position.x,yborder,transform.position.z); 
			}
		
		}
	}

	void RenderMap () {
	
		MapCam.transform.position = new Vector3 (MapCam.transform.position.x, MapCam.transform.position.y, -0.5f);
		// Size tracks camera depth, so a z of -17.3 gives an orthographic size of 10.
		MapCam.orthographicSize = -transform.position.z / 1.73f;
		MapCam.Render ();
	}
}
