using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues localization keys and shows them one at a time through a shared animated panel.
/// </summary>
public class WarningPanel : MonoBehaviour
{
    public static WarningPanel Shared;

    public LanguageSetter LanguageSetter;
    public float MessageTimer = 4f;

    private Animator _animator;
    private List<string> _messagesToShow;

    private bool _isShowing;
    

    /// <summary>
    /// A second instance destroys its object and leaves Shared as it is, so the first one to wake
    /// is the one used.
    /// </summary>
    private void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;

        _animator = transform.GetComponent<Animator>();
        _messagesToShow = new List<string>();
    }

    private void Update()
    {
        // A message arriving while one is on screen cancels the timer and hides the current one;
        // the next frame shows the next one with a timer of its own.
        if (_messagesToShow.Count > 0)
        {
            if (_isShowing)
            {
                StopAllCoroutines();
                Finish();
            }
            else
            {
                _isShowing = true;
                ProcessMessage();
            }
        }
    }

    /// <summary>
    /// Adds a localization key, not display text; it is resolved through LanguageSetter when it
    /// comes up for display.
    /// </summary>
    public static void ShowMessage(string message)
    {
        Shared._messagesToShow.Add(message);
    }

    private void ProcessMessage()
    {
        if (_messagesToShow.Count > 0)
        {
            LanguageSetter.DesiredString = _messagesToShow[0];
            LanguageSetter.UpdateLabel();
            _messagesToShow.RemoveAt(0);
        }

        _animator.SetBool("Show", true);

        StartCoroutine(StartTimer());
    }

    private IEnumerator StartTimer()
    {
        yield return new WaitForSeconds(MessageTimer);
        Finish();
    }

    private void Finish()
    {
        _animator.SetBool("Show", false);
        _isShowing = false;
    }
}
