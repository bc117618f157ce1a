/*
 * Updates the HUD labels: each resource counter's text, with a Grow animation trigger, the
 * population as current over max, and the popularity slider's fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcesPanel : MonoBehaviour
{
	public Animator YellowAnimator;
	public Text YellowText;
	
	public Animator GreenAnimator;
	public Text GreenText;
	
	public Animator BlueAnimator;
	public Text BlueText;
	
	public Text PopulationText;
	public Image PopularitySlider;
	
	public void UpdateResourceLabel(ResourceType resource, int amount)
	{
		switch(resource)
		{
			case ResourceType.Yellow:
				YellowAnimator.SetTrigger("Grow");
				YellowText.text = amount.ToString();
				
				break;
			
			case ResourceType.Green:
				GreenAnimator.SetTrigger("Grow");
				GreenText.text = amount.ToString();
				
				break;
			
			// Grey resource values go to the Blue animator and text; any other resource type
			// changes nothing.
			case ResourceType.Grey:
				BlueAnimator.SetTrigger("Grow");
				BlueText.text = amount.ToString();
				
				break;
		}
	}
	
	public void UpdatePopulationLabel(int current, int max)
	{
		if(PopulationText == null)
			return;
		
		// Shows, for example, 12 / 20 when current is 12 and max is 20.
		PopulationText.text = current + " / " + max;
	}
	
	public void UpdatePopularityLevel(float level)
	{
		if(PopularitySlider == null)
			return;
		
		PopularitySlider.fillAmount = level;
	}
}
