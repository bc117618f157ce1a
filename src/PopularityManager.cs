using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manager responsavel de controlar os status de popularidade
/// </summary>
public class PopularityManager : MonoBehaviour {
    /// <summary>
    /// Referencia do Manager atual
    /// </summary>
    public static PopularityManager Shared;
    /// <summary>
    /// Referencia da parte visual da barra de popularidade
    /// </summary>
    public Image PopularityBar;
    /// <summary>
    /// Nivel da barra de popularidade
    /// </summary>
    private float _popularityBarLevel;
    /// <summary>
    /// Tempo d eatualizacao de status
    /// </summary>
    public float UpdateTime = 1.0f;
    /// <summary>
    /// Taxa de popularidade necessaria para atingir o level 1
    /// </summary>
    public float Level1NeedsPoints = 5.0f;
    /// <summary>
    /// Taxa de popularidade necessaria para atingir o level 2
    /// </summary>
    public float Level2NeedsPoints = 10.0f;
    /// <summary>
    /// Taxa de popularidade necessaria para atingir o level 3
    /// </summary>
    public float Level3NeedsPoints = 20.0f;
    /// <summary>
    /// Nivel atual de popularidade
    /// </summary>
    public float PopularityLevel = 100.0f;

    /// <summary>
    /// Metodo Awake
    /// </summary>
    void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
    }

    /// <summary>
    /// Metodo Update
    /// </summary>
    void Update()
    {
        // Lose fires only while running, so a level of zero during pause or Intro waits until play
        // resumes.
        if (PopularityLevel <= 0 && GameManager.IsRunning)
        {
            GameManager.CurrentGameCondition = GameCondition.Lose;
        }
    }

    /// <summary>
    /// Metodo responsvel de atualizar o nvel de popularidade
    /// </summary>
    /// <param name='value'>
    /// Valor a ser adicionado ao nvel de popularidade
    /// </param>
    public void UpdatePopularityLevel(float value)
    {
        PopularityLevel += value;
        // Clamps the level to the range 0 to 100, so the bar input stays within 0 to 1.
        PopularityLevel = PopularityLevel <= 0 ? 0 : PopularityLevel;
        PopularityLevel = PopularityLevel >= 100 ? 100 : PopularityLevel;
        UpdateBarLevel();
    }

    /// <summary>
    /// Metodo responsvel de atualizar o nvel da barra de popularidade
    /// </summary>
    public void UpdateBarLevel()
    {
        // Compares against the unclamped ratio, so at level 0 the stored 0.001 never matches and
        // the fill is set again on every call.
        if (_popularityBarLevel != PopularityLevel / 100)
        {
            // The fill never goes below 0.001, so a level of 0 still shows a sliver; for example 0
            // gives 0.001 and 50 gives 0.5.
            _popularityBarLevel = PopularityLevel / 100 >= 0.001f ? PopularityLevel / 100 : 0.001f;
            PopularityBar.fillAmount = _popularityBarLevel;
        }
    }
}
