using System;
using UnityEngine;

/// <summary>
/// A cat skin: the main texture and the extras texture that SFSkinReplacer puts on the materials.
/// </summary>
[Serializable]
public class SFSkin
{
    public Texture[] SkinTextures;
}
