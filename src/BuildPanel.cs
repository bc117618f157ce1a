/*
 * Singleton panel that fills its labels from a Building and slides in or out through the
 * animator's Show flag. The same flag is read back as IsOpened.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildPanel : MonoBehaviour
{
    public static BuildPanel Shared;
    public Text LabelBuildingTitle;
    public Text LabelBuildingDescription;
    public Text LabelBuildingCost;
    public Text LabelBuildingYellow;
    public Text LabelBuildingGreen;
    public Text LabelBuildingGrey;
    public bool IsOpened { get { return _animator.GetBool("Show"); } }

    private Animator _animator;

    void Awake()
    {
        // A second panel destroys its own object and leaves the first one as Shared.
        if (Shared != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Shared = this;
        _animator = transform.GetComponent<Animator>();
    }

    public void ShowPanel(Building building)
    {
        // Only the title goes through LanguageLoader; description and cost are shown as the
        // building supplies them.
        this.LabelBuildingTitle.text = LanguageLoader.GetString(building.BuildingName);
        this.LabelBuildingDescription.text = building.ProductionDescription;
        this.LabelBuildingCost.text = building.CostDescription;
        this.LabelBuildingYellow.text = building.YellowValue.ToString();
        this.LabelBuildingGreen.text = building.GreenValue.ToString();
        this.LabelBuildingGrey.text = building.GreyValue.ToString();
        // The pop-out sound plays on every call, even when the panel is already open.
        SoundEffectsManager.Shared.PlaySound(AudioClipName.PopOut);
        _animator.SetBool("Show", true);
    }

    public void ClosePanel()
    {
        _animator.SetBool("Show", false);
    }
}
