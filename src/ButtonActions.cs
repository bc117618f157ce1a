/*
 * Plays a press animation on a UI button. When BlockWhenPaused is set, the button is also kept
 * non-interactable each frame while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonActions : MonoBehaviour
{
    public bool BlockWhenPaused;
    private Animator _animator;
    private Button _button;

    private void Awake()
    {
        _button = transform.GetComponent<Button>();
        _animator = transform.GetComponent<Animator>();
    }

    private void Update()
    {
        if (BlockWhenPaused)
        {
            _button.interactable = !GameManager.IsPaused;
        }
    }

    public void Pressed()
    {
        _animator.SetTrigger("Stop");
        _animator.SetTrigger("Pressed");
    }
}
