/*
 * Shows resource figures while open. Each frame it refreshes the yellow slider and three resource
 * labels. It also shows either stored materials and goods or incoming and outgoing production
 * rates, depending on a toggle. OpenPanel works only when no other panel is open and the game is
 * running. Opening and closing drive the WindowHUD animator and touch-input blocking, and the
 * block is lifted 0.15 s after closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesWindow : MonoBehaviour
{
    public static ResourcesWindow Shared;

    /// <summary>
    /// Reflects _isActive, which changes at once, not the window's animation.
    /// </summary>
    public static bool IsOpened { get { return Shared._isActive; } }

    public static bool TutorialFlag
    {
        get { return Shared._tutorialFlag; }
    }

    public Text RateButtonLabel;
    public Animator ButtonAnimtor;
    public Image YellowSlider;

    public Text[] ResourcesProductionLabels;

    public GameObject StoredPanel;
    public Text[] MaterialsLabels;
    public Text[] GoodsLabels;

    public GameObject RatePanel;
    public Text[] IncMaterialsLabels;
    public Text[] OutMaterialsLabels;

    public Text[] IncGoodsLabels;
    public Text[] OutGoodsLabels;

    private bool _isActive;
    private bool _tutorialFlag;

    /// <summary>
    /// True shows production rates, false shows stored amounts.
    /// </summary>
    private bool _rateSelected;

    private WindowHUD _windowHUD;

    /// <summary>
    /// A duplicate destroys its object and leaves Shared as it is.
    /// </summary>
    private void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;

        _windowHUD = GetComponent<WindowHUD>();
    }

    private void Update()
    {
        if (_isActive)
        {
            UpdateYellowSlider();
            UpdateResourcesLabels();

            if (_rateSelected)
            {
                UpdateProduction();
            }
            else
            {
                UpdateMaterialsLabels();
                UpdateGoodsLabels();
            }           
        }        
    }

    public void OpenPanel()
    {
        if (!_isActive && !OthersPanelsAreOpened())
        {
            // Every opening starts on the storage view, and the button then offers production.
            _rateSelected = false;
            StoredPanel.SetActive(true);
            RatePanel.SetActive(false);
            RateButtonLabel.text = LanguageLoader.GetString("STRING_PRODUCTION");
            _isActive = true;
            _windowHUD.SetWindowStatus(_isActive);
            // Input is blocked immediately on open, but released only after a delay on close.
            TouchControls.Shared.BlockInput = _isActive;
            SoundEffectsManager.Shared.PlaySound(AudioClipName.PopOut);
        }
    }

    public void ClosePanel()
    {
        if (_isActive)
        {
            // Disabling and re-enabling the button animator restarts it from its default state.
            ButtonAnimtor.enabled = false;
            ButtonAnimtor.enabled = true;
            _isActive = false;
            _windowHUD.SetWindowStatus(_isActive);

            SoundEffectsManager.Shared.PlaySound(AudioClipName.PopIn);

            // Closing during tutorial step 6 sets the flag, and nothing in this class clears it.
            if (TutorialSystem.Shared.ShowTutorial && TutorialSystem.Shared.CurrentTutorial == 6)
            {
                _tutorialFlag = true;
            }

            StartCoroutine(DelayedClosePanel());            
        }
    }

    private IEnumerator DelayedClosePanel()
    {
        yield return new WaitForSeconds(0.15f);        
        // Reads _isActive when the delay ends. Reopening within 0.15 s therefore keeps input
        // blocked.
        TouchControls.Shared.BlockInput = _isActive;
    }

    public void SelectRate()
    {
        // The button label always names the view that a press would switch to.
        _rateSelected = !_rateSelected;

        if (_rateSelected)
        {
            StoredPanel.SetActive(false);
            RatePanel.SetActive(true);
            RateButtonLabel.text = LanguageLoader.GetString("STRING_STORAGE");
        }
        else
        {
            StoredPanel.SetActive(true);
            RatePanel.SetActive(false);
            RateButtonLabel.text = LanguageLoader.GetString("STRING_PRODUCTION");
        }
    }

    private void UpdateProduction()
    {
        // Index x doubles as the MaterialType and GoodsType value 0 to 4, so each rate label array
        // needs at least 5 entries. Element 0 fills the incoming label and element 1 the outgoing
        // label.
        for (int x = 0; x < 5; x++)
        {
            int[] matProd = ProductionManager.Shared.GetMaterialProduction((MaterialType)x);
            IncMaterialsLabels[x].text = matProd[0].ToString();
            OutMaterialsLabels[x].text = matProd[1].ToString();

            int[] goodProd = ProductionManager.Shared.GetGoodsProduction((GoodsType)x);
            IncGoodsLabels[x].text = goodProd[0].ToString();
            OutGoodsLabels[x].text = goodProd[1].ToString();            
        }
    }

    private bool OthersPanelsAreOpened()
    {
        // Any other panel being open, or a game condition other than Running, keeps this window
        // closed.
        return GoodsProducerPanel.Shared.IsOpened || WorkersPanel.Shared.IsOpened || ExtratorPanel.Shared.IsOpened
            || ResidencePanel.Shared.IsOpened || GameManager.CurrentGameCondition != GameCondition.Running;
    }

    private void UpdateYellowSlider()
    {
        YellowSlider.fillAmount = ResourcesManager.Shared.YellowCurrentProduction;
    }

    private void UpdateResourcesLabels()
    {
        // Slot 0 shows the yellow balance per minute, and slots 1 and 2 show CurrentResources 1
        // and 2.
        ResourcesProductionLabels[0].text = ResourcesManager.Shared.YellowBalance + "/min";
        ResourcesProductionLabels[1].text = ResourcesManager.Shared.CurrentResources[1].ToString();
        ResourcesProductionLabels[2].text = ResourcesManager.Shared.CurrentResources[2].ToString();
    }

    private void UpdateMaterialsLabels()
    {
        // Loops over the label count, so the resource arrays must be at least as long.
        for (int x = 0; x < MaterialsLabels.Length; x++)
        {
            MaterialsLabels[x].text = ResourcesManager.Shared.CurrentRawMaterial[x].ToString();
        }
    }

    private void UpdateGoodsLabels()
    {
        for (int x = 0; x < GoodsLabels.Length; x++)
        {
            GoodsLabels[x].text = ResourcesManager.Shared.CurrentGoods[x].ToString();
        }
    }
}
