/*
 * Switches a trail effect on and off. Activate turns on emission of the main particle systems and
 * spawns a child copy of Trail. Deactivate stops emission and detaches that copy, so it stays in
 * the world where it was.
 */
using UnityEngine;

public class SFTrail : MonoBehaviour 
{
    public ParticleSystem IdleParts;
    public ParticleSystem MainParts;
    public ParticleSystem MainParts2;
    public TrailRenderer Trail;
    private GameObject _tr;

    public void Activate()
    {
        // Returns early while the spawned trail is still attached, so repeated calls don't stack
        // copies; once Deactivate has detached it, the next call makes a new one.
        if(_tr != null && _tr.transform.parent == this.transform)
        {
            return;
        }

        if(MainParts)
        {
            MainParts.enableEmission = true;
        }

        if (MainParts2)
        {
            MainParts2.enableEmission = true;
        }
            
        if (Trail)
        {
            _tr = Instantiate(Trail, transform.position, transform.rotation).gameObject;
            _tr.SetActive(true);
            _tr.transform.parent = this.transform;
        }


    }


    public void Deactivate()
    {
        if (MainParts)
        {
            MainParts.enableEmission = false;
        }

        if (MainParts2)
        {
            MainParts2.enableEmission = false;
        }

        if (Trail && _tr)
        {
            _tr.transform.parent = null;
        }
    }

}
