using UnityEngine;

/// <summary>
/// This script renders a background image 
/// </summary>
public class SFMapCamera : MonoBehaviour 
{
    /// <summary>
    /// The material used to draw the background
    /// </summary>
    public Material MapMaterial;

    /// <summary>
    /// Draw the background over whatever current render target is
    /// </summary>
    /// <param name="source">The render texture to draw it over of</param>
    /// <param name="destination">A destination render texture, which is often null as this object renders directly on screen</param>
	void OnRenderImage (RenderTexture source, RenderTexture destination) 
    {
        //Draw the background
        Graphics.Blit(source, destination, MapMaterial);
    }
}
