/*
 * Opens and closes a window through the animator's Show bool, and IsOpened reads that bool back.
 */
using UnityEngine;

public class WindowHUD : MonoBehaviour
{    
    private Animator _animator;

    public bool IsOpened
    {
        get { return _animator.GetBool("Show"); }
    }

    private void Awake()
    {
        _animator = transform.GetComponent<Animator>();
    }

    public void SetWindowStatus(bool show)
    {
        _animator.SetBool("Show", show);
    }
}
