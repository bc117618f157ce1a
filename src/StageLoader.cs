using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Classe responsvel por carregar o jogo enquanto a imagem da engrenagem animada
/// </summary>
public class StageLoader : MonoBehaviour {
	/// <summary>
	/// Referencia da Barra de Progresso
	/// </summary>
	public Image GearProgress;
	
	/// <summary>
	/// Duraco do fade
	/// </summary>
	public float GearFadeDuration = 2f;
	
	/// <summary>
	/// Sincronia da assincronidade
	/// </summary>
	private AsyncOperation _async;
	
	/// <summary>
	/// Variavel que indica qu pode trocar de estgio
	/// </summary>
	private bool _allowChangeStage;
	
	/// <summary>
	/// Tempo de Fade
	/// </summary>
	private float _t;
	/// <summary>
	/// Metodo Start
	/// </summary>
	void Start () {
		StartCoroutine("LoadLevel");
	}
	
	/// <summary>
	/// Metodo responsvel por carregar o level em assncrono
	/// </summary>
	/// <returns>
	/// The level.
	/// </returns>
	IEnumerator LoadLevel()
	{
		// Loads scene build index 1 in the background, holding activation until the gear has
		// finished fading.
		_async = Application.LoadLevelAsync(1);
		_async.allowSceneActivation = false;
		// When activation is held back, progress stops at 0.9 and the operation never completes
		// until activation is allowed.
		yield return _async;
	}
	
	/// <summary>
	/// Metodo Update
	/// </summary>
	void Update () {
		GearProgress.rectTransform.Rotate(0, 0, -60 * Time.deltaTime);
		
		
		if(_allowChangeStage)
		{
			_async.allowSceneActivation = true;
		}
		else if(_async != null && _async.progress >= 0.9f)
		{
			// The fade lasts GearFadeDuration seconds; with 2, the alpha falls from 1 to 0 over
			// two seconds.
			_t += Time.deltaTime / GearFadeDuration;
				
			if(_t <= 1)
			{
				float alpha = Mathf.Lerp(1, 0, _t);
				GearProgress.color = new Color(1, 1, 1, alpha);
			}
			else
			{					
				if(!_allowChangeStage)					
					_allowChangeStage = true;		
			}					
		}
	}
}
