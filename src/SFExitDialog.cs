/*
 * Exit confirmation window: Show plays the opening sound, animates DialogTransform in and sets
 * Visible, and close animates it out and clears Visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

    public class SFExitDialog : MonoBehaviour
    {
        public UnityAction OnExitAction;

        public Transform DialogTransform;
        public bool Visible;

        void Start()
        {
        }

        public void Show()
        {
            SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
            StartCoroutine(SFAnimUtils.ShowWindow(DialogTransform, false));
            Visible = true;
        }

        public void OnCloseButtonClicked()
        {           
            StartCoroutine(SFAnimUtils.CloseWindow(DialogTransform, 1f, true));
            Visible = false;
        }

        public void OnAcceptButtonClicked()
        {
            // Accepting only raises OnExitAction; the window is not closed and Visible stays as it
            // was.
            if (OnExitAction != null)
                OnExitAction();            
        }
    }
