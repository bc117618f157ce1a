/*
 * Fills a UI icon and its "+amount" label for one produced or extracted item, then plays the
 * icon's show animation. Material and goods sprites are looked up in GoodsProducerPanel.Shared
 * arrays by the type's enum value, while extracted resources share one sprite tinted by type.
 * Awake fetches the Animator that ShowIcon uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductionIcon : MonoBehaviour
{
    public Image Icon;
    public Text AmountProduce;
    public Color Green;
    public Color Blue;
    public Sprite ResourceIcon;

    private Animator _iconAnimator;



    private void Awake()
    {
        _iconAnimator = transform.GetComponent<Animator>();
    }



    public void SetupProductionIcon(RawMaterialToProduce material)
    {
        // The enum's integer value is the array index, so every material type needs a sprite at
        // that position.
        Icon.sprite = GoodsProducerPanel.Shared.MaterialsSprites[(int)material.Type];
        AmountProduce.text = "+" + material.Amount.ToString();
    }
    public void SetupProductionIcon(GoodsToProduce goods)
    {
        Icon.sprite = GoodsProducerPanel.Shared.GoodsSprites[(int)goods.Type];
        AmountProduce.text = "+" + goods.Amount.ToString();
    }
    public void SetupProductionIcon(ResourceToExtract resource)
    {
        Icon.sprite = ResourceIcon;
        // Any type other than Green gets the Blue tint.
        Icon.color = resource.Type == ResourceType.Green ? Green : Blue;
        AmountProduce.text = "+" + resource.Amount.ToString();
    }

    public void ShowIcon()
    {
        _iconAnimator.SetTrigger("Show");
    }
}
