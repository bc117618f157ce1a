using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manager responsvel de controlar os status do jogo
/// </summary>
public class GameManager : MonoBehaviour {

   	/// <summary>
   	/// Single live instance, set in Awake; every static member of this class reads through it.
   	/// </summary>
   	public static GameManager Shared;
	
	/// <summary>
	/// Referencia da parte visual da tela de pause
	/// </summary>
	public RectTransform PauseBlankScreen;

    /// <summary>
	/// Referencia da parte visual da tela de derrota
	/// </summary>
	public Animator LoseWindow;

    /// <summary>
	/// Referencia da parte visual da tela de vitria
	/// </summary>
    public Animator WinnerWindow;

	/// <summary>
	/// Variavel que indica se o jogo esta pausado
	/// </summary>
	private bool _isPaused;
	
	/// <summary>
	/// Variavel que indica o estado atual do jogo
	/// </summary>
	private GameCondition _currentgameCondition;
	
	/// <summary>
	/// Propriedade responsavel de obter o estado de jogo atual
	/// </summary>
	/// <value>
	/// Estado atual de jogo
	/// </value>
	public static GameCondition CurrentGameCondition
	{
      	get { return Shared._currentgameCondition; }
		set	{ Shared.SetCondition (value); }
   	}
	
	/// <summary>
	/// Propriedade que verifica se o jogo esta em execucao
	/// </summary>
   	public static bool IsRunning {
      	// Counts as running only in the Running condition and while not paused; the Win and Lose
      	// screens set the pause flag, so running stays false after the game ends.
      	get { return CurrentGameCondition == GameCondition.Running && !Shared._isPaused;}
   	}
   
	/// <summary>
	/// Propriedade que verifica se o foi pausado
	/// </summary>
   	public static bool IsPaused {
      	get { return Shared._isPaused;}
   	}
	
	/// <summary>
	/// Metodo Awake
	/// </summary>
	void Awake () {
		
		// A second copy destroys its own object and leaves Shared as it is.
		if(Shared != null)
		{
			Destroy(gameObject);
			return;
		}

		Shared = this;

		// Frame rate is capped at 30; WorldManager sets the same cap.
		Application.targetFrameRate = 30;
	}
	
	/// <summary>
	/// Metodo Start
	/// </summary>
	void Start () {
        // Every start begins in Intro, whatever value the field held before.
        _currentgameCondition = GameCondition.Intro;
    }
	
	/// <summary>
	/// Metodo Update
	/// </summary>
	void Update () {
		// This runs every frame while in Lose, so the window flag and the data save repeat each
		// frame, not just once.
		if(_currentgameCondition == GameCondition.Lose)
		{
			_isPaused = true;
            LoseWindow.SetBool("Show", true);
            PlayerDataManager.Shared.OverrideData();
		}
		else if(_currentgameCondition == GameCondition.Win)
		{
			_isPaused = true;
			WinnerWindow.SetBool("Show", true);
            PlayerDataManager.Shared.OverrideData();
		}
	}
	
	/// <summary>
	/// Metodo responsvel de setar o estado de jogo como o estado atual
	/// </summary>
	/// <param name="condition">
	/// Estado a ser alterado
	/// </param>
	private void SetCondition(GameCondition condition)
	{
		_currentgameCondition = condition;
	}
	
	/// <summary>
	/// Metodo responsavel de pausar o jogo
	/// </summary>
	public void PauseGame()
	{
        _isPaused = !_isPaused;
		PauseBlankScreen.gameObject.SetActive (_isPaused);
		// A timeScale of 0 freezes Time.deltaTime, which stops the tax timer and other
		// deltaTime-driven counters while paused.
		Time.timeScale = _isPaused ? 0 : 1;
	}
}
