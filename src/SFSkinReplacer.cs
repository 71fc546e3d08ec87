/*
 * Applies the shop's activated skin to the cat by writing its two textures into the shared CatMain
 * and CatExtras materials, which changes every renderer that uses them.
 * ReplaceSkinThisInstanceOnly instead clones both materials for this hierarchy alone and strips
 * its joints and rigidbodies, leaving a copy with no physics bodies.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SFSkinReplacer : MonoBehaviour
{
    public Material CatMain;
    public Material CatExtras;
    public SFItemType Item;
    public GameObject GirlReplacerPrefab;
    public GameObject BoyReplacerPrefab;
    private List<Renderer> _catRenderers = new List<Renderer>();
    private List<Renderer> _extrasRenderers = new List<Renderer>();


    // Use this for initialization
	public void Start ()
    {
        ReplaceSkin();
	}
	
    public void ReplaceSkin()
    {
        // Takes the first skin-type item marked Activated; if there is none, the materials keep
        // their current textures.
        SFUnlockableItem curAct = SFShopManager.GetInstance().UnlockableItems.FirstOrDefault(x => x.UnlockableType == SFUnlockableItemType.Skin && x.Activated);

        if (curAct == null)
        {
            return;
        }

        // Index points into the shop's Skins list; SkinTextures[0] goes to the main material and
        // SkinTextures[1] to the extras.
        var skin = SFShopManager.GetInstance().Skins[curAct.Index];
        

        CatMain.SetTexture("_MTex", skin.SkinTextures[0]);
        CatExtras.SetTexture("_MTex", skin.SkinTextures[1]);
    }

    public void ReplaceSkinThisInstanceOnly(SFSkin skin)
    {
        Material tempCatMain = Instantiate(this.CatMain);
        tempCatMain.SetTexture("_MTex", skin.SkinTextures[0]);

        Material tempCatExtras = Instantiate(this.CatExtras);
        tempCatExtras.SetTexture("_MTex", skin.SkinTextures[1]); 

        // Renderers are matched by shared material only on the first call, because afterwards they
        // hold the clones and would no longer compare equal to CatMain or CatExtras.
        if(_catRenderers.Count == 0)
        {
            Renderer[] renderers = this.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                if (r.sharedMaterial == CatMain) 
                {
                    _catRenderers.Add(r);
                }
                else if (r.sharedMaterial == CatExtras) 
                {
                    _extrasRenderers.Add(r);
                }
            }
        }

        foreach(Renderer r in _catRenderers)
        {
            r.material = tempCatMain;
        }

        foreach(Renderer r in _extrasRenderers)
        {
            r.material = tempCatExtras;
        }

		// Every 2D and 3D joint and rigidbody below this object is destroyed, so the copy keeps
		// its new textures but no physics components.
		Joint2D[] joints = transform.GetComponentsInChildren<Joint2D>();
		for(int i = 0; i < joints.Length; i++)
		{
			Destroy(joints[i]);
		}

		Joint[] joints3D = transform.GetComponentsInChildren<Joint>();
		for(int i = 0; i < joints3D.Length; i++)
		{
			Destroy(joints3D[i]);
		}

		Rigidbody2D[] rbs = transform.GetComponentsInChildren<Rigidbody2D>();
		for(int i = 0; i < rbs.Length; i++)
		{
			Destroy(rbs[i]);
		}

		Rigidbody[] rbs3D = transform.GetComponentsInChildren<Rigidbody>();
		for(int i = 0; i < rbs3D.Length; i++)
		{
			Destroy(rbs3D[i]);
		}
    }

}
