/*
 * Enlarges the chosen structure button to 1.2 scale and resets the others, and drives the menu
 * animator's InBuildMode flag; hiding also resets every scale.
 */
using UnityEngine;

public class StructuresSelectionMenu : MonoBehaviour
{
    public RectTransform ExtractorButton;
    public RectTransform[] SelectionButtons;

    private Animator _animator;

    private void Awake()
    {
        _animator = transform.GetComponent<Animator>();
    }

    public void ShowBuildPanel()
    {
        _animator.SetBool("InBuildMode", true);
    }

    public void HideBuildPanel()
    {
        ResetSelection();

        _animator.SetBool("InBuildMode", false);
    }

    public void SetSelectionButtons(int index)
    {
        for (int x = 0; x < SelectionButtons.Length; x++)
        {
            // Index 4 is never enlarged, so choosing it leaves every button at normal scale.
            if (x == index && x != 4)
            {
                SelectionButtons[x].localScale = new Vector3(1.2f, 1.2f, 1.2f);
            } else
            {
                SelectionButtons[x].localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    private void ResetSelection()
    {
        for (int x = 0; x < SelectionButtons.Length; x++)
        {
            SelectionButtons[x].localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
