/*
 * Drives one tile of the skins screen, showing a skin or trail, its lock state and its selection
 * highlight. Awake chooses the transform to scale (the cat model when one is set, otherwise the
 * skin image) and records its starting x scale, which Activate later uses for a short scale pulse.
 * Clicks reach the owner's OnClickedAction only when the panel is neither locked nor already
 * active. A locked panel instead opens the unlock dialog, whose confirm button leads to the
 * lottery.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class SFSkinPanel : MonoBehaviour, IPointerClickHandler
{
    public Text TokenQuantityText;
    public SFSkinReplacer Cat;
    public Image SkinImage;
    public Image ActivatedImage;
    public Image LockedImage;
    
    public SFUnlockableItem UnlockableItem;
    
    public UnityAction<SFSkinPanel> OnClickedAction;

    private Transform _scaleTransform;
    private float _startScale;
    private bool _locked = false;
    private bool _activated = false;

    private void Awake()
    {
        if (ActivatedImage != null)
        {
            ActivatedImage.enabled = false;    
        }

         _scaleTransform = SkinImage.transform;

        if (Cat != null)
        {
            var animator = Cat.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                // Gives each cat a speed between 0.92 and 1.08, so panels that share the same
                // model drift out of step.
                animator.speed = 1 + UnityEngine.Random.Range(-0.08f, 0.08f);
            }
            
            // With a cat present, the cat is scaled instead of the skin image.
            _scaleTransform = Cat.transform;
        }

        // Only x is recorded, and Activate writes the same value to x and y and sets z to 1, so a
        // non-uniform starting scale becomes uniform.
        _startScale = _scaleTransform.localScale.x;
    }

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        // A locked panel never calls OnClickedAction. The dialog callback passes a null button,
        // which OnLotteryButtonClicked handles.
        if (_locked)
        {
            var skinsScreen = FindObjectOfType<SFSkinsScreen>();
            skinsScreen.UnlockMessageDialog.ShowMessage(LocalizationEditor.LEKeys.unlock_message, true, 400, 270, () =>
            {
                var startScreen = FindObjectOfType<SFStartScreen>();
                startScreen.OnLotteryButtonClicked(null);
            });
            return;
        }
        
        // Clicking the active panel again does nothing, not even the click sound.
        if (_activated)
            return;
        
        if (OnClickedAction != null)
        {
            OnClickedAction(this);
        }
        
        SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().MenuButtonSound);
    }
    #endregion

    public void Activate(bool activate)
    {
        // Repeated calls with the same state return here, so the pulse animation does not restart.
        if (activate == _activated)
            return;
        
        _activated = activate;
        
        // The flag is stored even without a highlight image, but then no scale animation runs.
        if (ActivatedImage == null)
        {
            return;
        }
        
        ActivatedImage.enabled = activate;
        
        float start = _startScale;
        // The pulse adds up to 10% of the start scale. For example, start 2 gives sc 0.2, so x
        // from 0 to 1 maps the scale from 2 to 2.2. The final argument is the negation of
        // activate.
        float sc = start * 0.1f;
        
        SFAnimUtils.GetInstance().StartCoroutine(
            SFAnimUtils.Interpolate(0.06f, (x) =>
            {
                _scaleTransform.localScale = new Vector3(start + x * sc, start + x * sc, 1);
            }, !activate));
    }
    
/// <summary>
/// Grays every sprite and skinned mesh under the cat, plus the skin image. Nothing in this class
/// clears _locked again.
/// </summary>
public void Lock()
{
    _locked = true;

    if (Cat != null)
    {
        var sprites = Cat.GetComponentsInChildren<SpriteRenderer>();
        foreach (var s in sprites)
        {
            s.color = Color.gray;
        }

        var models = Cat.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var m in models)
        {
            // Reading .material gives each renderer its own material copy, so the gray does not
            // reach other objects that share the material.
            m.material.color = Color.gray;
        }
    }
    
    if (SkinImage != null)
    {
        SkinImage.color = Color.gray;
    }
}



}
