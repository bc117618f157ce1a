/*
 * Marks one Image in Buttons as selected by colour, restoring the previously selected one to the
 * unselected colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectButtonsLogic : MonoBehaviour
{   
    public Color UnselectButtonColor;
    public Color SelectedButtonColor;

    public Animator ButtonsAnimator;
    public Image[] Buttons;

    private Image _currentButton;

    private void Update()
    {
    }

    public void SetSelected(int index)
    {
        if (_currentButton != null)
        {
            _currentButton.color = UnselectButtonColor;
        }
        
        // Index must be within Buttons.
        _currentButton = Buttons[index];
        _currentButton.color = SelectedButtonColor;
    }
}
