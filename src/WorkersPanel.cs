/*
 * Singleton panel showing how full a selected workplace is, with an Animator "Show" bool that both
 * animates it and reports whether it is open. OpenPanel stores the workplace, refreshes the fill
 * bar and hands the workplace to WorkerManager.Shared. ClosePanel hides the panel and clears both
 * references after a short coroutine delay. The Animator and RectTransform are fetched in Start,
 * so calls made before Start find them unset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WorkersPanel : MonoBehaviour
{
    public static WorkersPanel Shared;

    public Image WorkersSlider;

    private Animator _animator;
    private Workplace _currentWorkplace;
    private RectTransform _rectTransform;



    public bool IsOpened
    {
        get
        {
            return _animator.GetBool("Show");
        }
    }



    private void Awake()
    {
        // A second copy destroys its own object and leaves Shared as it is.
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }
        Shared = this;
    }

    private void Start()
    {
        _animator = transform.GetComponent<Animator>();
        _rectTransform = transform.GetComponent<RectTransform>();
    }



    /// <summary>
    /// Equal min and max anchors pin the panel to one normalized point of its parent.
    /// </summary>
    public void UpdatePosition(Vector2 position)
    {
        _rectTransform.anchorMax = position;
        _rectTransform.anchorMin = position;
    }

    public void UpdateWorkersCount()
    {
        if (_currentWorkplace == null)
        {
            return;
        }
        // The float cast avoids integer division, so 3 of 4 workers fills 0.75 instead of 0.
        WorkersSlider.fillAmount = (float)_currentWorkplace.WorkersCount / _currentWorkplace.MaxWorkers;
    }

    public void OpenPanel(Workplace workplace)
    {
        if (workplace == null)
        {
            return;
        }
        // Cancels a pending close, so it does not clear the workplace opened now.
        StopAllCoroutines();
        _currentWorkplace = workplace;

        UpdateWorkersCount();
        WorkerManager.Shared.CurrentWorkplace = workplace;

        _animator.SetBool("Show", true);
    }

    public void ClosePanel()
    {
        // Only an open panel starts the delayed clear, so repeated closes queue nothing extra.
        if (_animator.GetBool("Show"))
        {
            _animator.SetBool("Show", false);
            StartCoroutine(DelayiedCloseActions());
        }
    }
    private IEnumerator DelayiedCloseActions()
    {
        // The wait uses scaled game time.
        yield return new WaitForSeconds(0.05f);
        _currentWorkplace = null;
        WorkerManager.Shared.CurrentWorkplace = null;
    }
}
