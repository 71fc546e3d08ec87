/*
 * Pushes fog color and distances into materials that expose a _Fog property, in edit mode too. An
 * instance without a Collider2D applies its own settings on Awake. One with a collider only makes
 * sure it has an SFUniqueId, leaving ApplyFog to other callers. ApplyFog updates both the assigned
 * materials and a list shared by all instances, skipping null entries.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SFFogSettings : MonoBehaviour {

	public Color FogColor;
	public float FogMinDistance;
	public float FogMaxDistance = 6.0f;
	public float TransitionTime = 2f;

	public Material[] FogMaterials;

	float _lastHitTime = -100;

	static List<Material> _dynamicMaterialList = new List<Material>();

	public static string LastAppliedFogSettingsId;
	public void  Awake (){
		Collider2D coll = GetComponent<Collider2D>();
		if(coll == null)
		{
			ApplyFog(FogColor, FogMinDistance, FogMaxDistance);
		}
		else {
			if(GetComponent<SFUniqueId>() == null)
			{
				gameObject.AddComponent<SFUniqueId>();
			}
		}
		
	}


	public void ApplyFog(Color fogColor, float fogMin, float fogMax)
	{
		foreach (Material mat in FogMaterials) {
			if(mat == null)
				continue;

			if(mat.HasProperty("_Fog"))
			{
				mat.SetColor("_Fog",fogColor);
				mat.SetFloat("_FogMinDistance",fogMin);
				
				mat.SetFloat("_FogMaxDistance",fogMax);
				
				
			}
			
			
		}

		foreach (Material mat in _dynamicMaterialList) {
			if(mat == null)
			{
				continue;
			}
			else if(mat.HasProperty("_Fog"))
			{
				mat.SetColor("_Fog",fogColor);
				mat.SetFloat("_FogMinDistance",fogMin);
				
				mat.SetFloat("_FogMaxDistance",fogMax);	
			}
		}
	}
}
