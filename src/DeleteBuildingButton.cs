/*
 * Singleton button that shows or hides through the animator's Show flag. When pressed, it asks
 * Player to destroy the current building, if there is one.
 */
using UnityEngine;

public class DeleteBuildingButton : MonoBehaviour
{
    public static DeleteBuildingButton Shared;

    private Animator _animator;

    void Awake()
    {
        if (Shared != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Shared = this;
    }

    void Start()
    {
        // ShowButton and HideButton need Start to have run, since the animator is only fetched
        // here.
        _animator = transform.GetComponent<Animator>();
    }

    public void ShowButton()
    {
        if (!_animator.GetBool("Show"))
        {
            _animator.SetBool("Show", true);
        }
    }

    public void DeleteBuilding()
    {
        if (Player.Shared.CurrentBuilding != null)
        {
            Player.Shared.DestroyBuilding();
        }
    }

    public void HideButton()
    {
        if (_animator.GetBool("Show"))
        {
            _animator.SetBool("Show", false);
        }
    }
}
