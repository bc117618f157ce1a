/*
 * Toggles the options panel and flips an icon horizontally over 0.8 seconds of real time. A new
 * toggle is ignored until the flip ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OptionsMenu : MonoBehaviour
{
		public Image IconToScale;
		
		private Animator _animator;
		
		private float _lastRealTime;
		
		private bool _isAnimating = false;
		
		void Awake()
		{
			_animator = transform.GetComponent<Animator>();
		}
		
		public void ShowPanel()
		{
			if(_isAnimating == true)
				return;
			
			// Show becomes the opposite of its current value, so each call toggles the panel.
			bool show = _animator.GetBool("Show") == false;
			
			GameManager.Shared.PauseGame();
			
			_animator.SetBool("Show", show);
			
			StartCoroutine(ProcessIconScale());
		}
		
		IEnumerator ProcessIconScale()
		{
			_isAnimating = true;
			
			Vector3 finalScale = IconToScale.rectTransform.localScale;
			
			float initialX = finalScale.x;
			float finalX = finalScale.x * -1.0f;
			
			_lastRealTime = Time.realtimeSinceStartup;
			
			float t = 0.0f;
			
			do
			{
				// Measures real elapsed time, so the flip is unaffected by Time.timeScale.
				float current = Time.realtimeSinceStartup;
				float deltaTime = current - _lastRealTime;
				
				_lastRealTime = current;
				
				t += deltaTime / 0.8f;
				
				finalScale.x = Mathf.Lerp(initialX, finalX, t);
				
				IconToScale.rectTransform.localScale = finalScale;
				
				yield return(null);
			}
			while(t < 1.0f);
			
			_isAnimating = false;
			
			// Sets the exact mirrored x after the loop. Each run negates x again, so the icon
			// alternates direction.
			IconToScale.rectTransform.localScale = new Vector3(finalX, finalScale.y, finalScale.z);
		}
}
