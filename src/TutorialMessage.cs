/*
 * Tutorial window with an image and text that never blocks input, because OpenWindow ignores its
 * argument and passes false.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessage : TutorialWindow
{	
	public Image	TutorialImage;
	public Text		TutorialDescription;

	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}

	public override void OpenWindow(bool blockInput)
	{
		base.OpenWindow(false);
	}
}
