/*
 * Shows one material icon, using the enum value as the array index, and sets the slider fill;
 * HideIcons hides every icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedsIcon : MonoBehaviour
{
	public Image[] Icons;
	public Image Slider;
	
	public void SetupMaterial(MaterialType desiredIcon, float materialDemand)
	{
		Icons[(int)desiredIcon].gameObject.SetActive(true);
		Slider.fillAmount = materialDemand;
	}
	
	public void HideIcons()
	{
		for(int i = 0; i < Icons.Length; i++)
		{
			Icons[i].gameObject.SetActive(false);
		}
	}
}
