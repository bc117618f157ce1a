/*
 * Singleton build button that hides while the camera uses tap settings and toggles build mode. The
 * first press selects it and asks BuilderManager to prepare; the next press asks it to finish.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonBuild : MonoBehaviour
{
    public static ButtonBuild Shared;
    public Color SelectedColor;
    public Color UnselectedColor;
    public Image ButtonImage;
    private bool _isSelected;
    private bool _active;
    private CanvasGroup _group;

    void Awake()
    {
        if (Shared != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Shared = this;
        _group = transform.GetComponent<CanvasGroup>();
    }

    void Update()
    {
        // Visibility changes only while the game is running, so the button keeps its last look
        // otherwise.
        if (GameManager.CurrentGameCondition != GameCondition.Running)
        {
            return;
        }

        // _active starts false, so the first running frame in free mode shows the group; each
        // branch fires only on a change.
        if (CameraMovement.Shared.UseTapSettings && _active)
        {
            _active = false;
            _group.alpha = 0f;
            _group.interactable = false;
            _group.blocksRaycasts = false;
        }
        else if (!CameraMovement.Shared.UseTapSettings && !_active)
        {
            _active = true;
            _group.alpha = 1f;
            _group.interactable = true;
            _group.blocksRaycasts = true;
        }
    }

    public void Select()
    {
        if (!_isSelected)
        {
            _isSelected = true;
            ButtonImage.color = SelectedColor;
            BuilderManager.Shared.PrepareToBuilding();
        }
        else
        {
            // _isSelected is not cleared here; ForceUnselect is what resets it and the color.
            BuilderManager.Shared.FinishBuildingProcess();
        }
    }

    public void ForceUnselect()
    {
        if (_isSelected)
        {
            _isSelected = false;
            ButtonImage.color = UnselectedColor;
        }
    }
}
