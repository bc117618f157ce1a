using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manager Responsavel de controlar os recursos do jogador
/// </summary>
public class ResourcesManager : MonoBehaviour
{
    /// <summary>
    /// Referencia do Manager Atual
    /// </summary>
    public static ResourcesManager Shared;
	
	/// <summary>
	/// Referencia do Painel de Recursos
	/// </summary>
	public ResourcesPanel ResourcesPanel;
	
	/// <summary>
	/// Pool de Arvores
	/// </summary>
	public Pool PoolOfTrees;
	
	/// <summary>
	/// Pool de Pedras
	/// </summary>
	public Pool PoolOfStones;

    /// <summary>
    /// Cor de texto positivo
    /// </summary>
    public Color PositiveValueColor;

    /// <summary>
    /// Cor de texto negativo
    /// </summary>
    public Color NegativeValueColor;
	
	/// <summary>
	/// Valor atual de gastos em Moedas Amarelas
	/// </summary>
	private int _yellowExpense;
	
	/// <summary>
	/// Tempo decorrido do imposto
	/// </summary>
	private float _elapsedTaxesTime;
	
	/// <summary>
	/// Lista de Residencias
	/// </summary>
	private List<Residence> _residences;

    /// <summary>
    /// Tempo para processar o imposto
    /// </summary>
    public float TimeToProcessTaxes = 3600;
    
	/// <summary>
	/// Array de Recursos materiais atuais
	/// </summary>
	public int[] CurrentRawMaterial = new int[5];
	
	/// <summary>
	/// Array de Bens Atuais
	/// </summary>
	public int[] CurrentGoods = new int[5];
	
	/// <summary>
	/// Propriedade do total de moedas Amarelas atuais
	/// </summary>
	public int YellowBalance
	{
		// Tax income minus the accumulated expenses; the result can be negative, and then
		// ProcessTaxes subtracts yellow.
		get { return YellowIncoming - _yellowExpense; }
	}
	
	/// <summary>
	/// Propriedade que retorna os recursos atuais em vetor
	/// </summary>
	/// <value>
	/// Recursos atuais
	/// </value>
	public int[] CurrentResources
	{
		get { return _currentResources; }
	}

    /// <summary>
    /// Propriedade que obtem a produo de amarelos de todas as residencias
    /// </summary>
    public int YellowIncoming
    {
        get
        {
            int value = 0;
            for (int i = 0; i < _residences.Count; i++)
            {
                // Each residence yields its base production times its level; for example
                // production 5 at level 3 gives 15.
                value += _residences[i].YellowProduction * _residences[i].Level;
            }
            return value;
        }
    }

    /// <summary>
    /// Propriedade que obtem o percentual do processamento do imposto
    /// </summary>
    public float YellowCurrentProduction
    {
        // Fraction of the tax period that has elapsed, 0 to just under 1, because the counter
        // resets when it reaches the period.
        get { return _elapsedTaxesTime / TimeToProcessTaxes; }
    }

    /// <summary>
    /// Array de armazenamento de recursos atuais
    /// </summary>
    public int[] _currentResources = new int[3] { 1500, 1500, 1500 };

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
        _residences = new List<Residence>();
    }

    void Start()
    {
        for (int i = 0; i < 3; i++)
        {
            // Pushes the starting values to the panel, which depends on ResourcesPanel being
            // assigned.
            UpdateResourceLabel((ResourceType)i);
        }
    }

    /// <summary>
    /// Metodo Update
    /// </summary>
    void Update()
    {
        _elapsedTaxesTime += Time.deltaTime;

        if (_elapsedTaxesTime >= TimeToProcessTaxes)
        {
            // The counter resets to 0 rather than carrying the overshoot, so every period lasts
            // slightly longer than TimeToProcessTaxes.
            _elapsedTaxesTime = 0;
            ProcessTaxes();
        }
    }

    /// <summary>
    /// Metodo responsvel de adiconar uma residencia para obter os impostos
    /// </summary>
    /// <param name='residence'>
    /// Residencia
    /// </param>
    public static void SubscribeResidenceForTaxes(Residence residence)
    {
        if (!Shared._residences.Contains(residence))
        {
            Shared._residences.Add(residence);
        }
    }

    /// <summary>
    /// Metodo para remover uma residencia da lista de impostos
    /// </summary>
    /// <param name='residence'>
    /// Residencia
    /// </param>
    public static void UnsubscribeResidenceForTaxes(Residence residence)
    {
        if (Shared._residences.Contains(residence))
        {
            Shared._residences.Remove(residence);
        }
    }

    /// <summary>
    /// Metodo para adicionar custos de uso de moeda amarela
    /// </summary>
    /// <param name='expense'>
    /// Custo de Uso de Moedas Amarelas
    /// </param>
    public static void AddYellowExpense(int expense)
    {
        // Adds to the running expense total instead of replacing it; a negative value lowers it.
        Shared._yellowExpense += expense;
    }

    /// <summary>
    /// Metodo responsvel de setar os leveis de Moedas Amarelas
    /// </summary>
    private void ProcessTaxes()
    {
        SoundEffectsManager.Shared.PlaySound(AudioClipName.Money);

        AddResource(ResourceType.Yellow, YellowBalance);
    }

    /// <summary>
    /// Metodo resposvel de atualizar o texto de labal de Resource
    /// </summary>
    /// <param name="resource">
    /// Tipo de Recurso Atualizado
    /// </param>
    public void UpdateResourceLabel(ResourceType resource)
    {
        this.ResourcesPanel.UpdateResourceLabel(resource, _currentResources[(int)resource]);
    }

    /// <summary>
    /// Metodo responsvel de adicionar recursos para um jogador
    /// </summary>
    /// <param name="resource">
    /// Tipo do Recurso a ser adicionado
    /// </param>
    /// <param name="amount">
    /// Quantidade do recurso a ser adionado
    /// </param>
    public static void AddResource(ResourceType resource, int amount)
    {
        // No lower bound here, so adding a negative amount, such as a negative tax balance, can
        // push the resource below zero.
        Shared._currentResources[(int)resource] += amount;
        Shared.UpdateResourceLabel(resource);

        PlayerDataManager.Shared.CreateResourcesData(Shared.CurrentResources);
    }

    /// <summary>
    /// Metodo responsavel de remvoer recursos do jogador
    /// </summary>
    /// <param name="resource">
    /// Tipo de Recurso a ser removido
    /// </param>
    /// <param name="amount">
    /// Quantidade a ser removido
    /// </param>
    /// <returns>
    /// Retorna a quantidade restante aps o calculo do auxilio de resto
    /// </returns>
    public static int GetResource(ResourceType resource, int amount)
    {
        // Takes the full amount when enough is stored, otherwise only what is left, so the stock
        // never drops below zero; for example, having 30 and asking for 50 removes and returns 30.
        int value = Shared._currentResources[(int)resource] - amount >= 0 ? amount : Shared._currentResources[(int)resource];
        Shared._currentResources[(int)resource] -= value;
        Shared.UpdateResourceLabel(resource);

        PlayerDataManager.Shared.CreateResourcesData(Shared.CurrentResources);

        // Callers must check the return value, because it can be less than the amount requested.
        return value;
    }

    /// <summary>
    /// Metodo para verificar se o jogador tem recursos necessario
    /// </summary>
    /// <param name="resource">
    /// Tipo do Recurso
    /// </param>
    /// <param name="amount">
    /// Quantidade a ser verificada
    /// </param>
    /// <returns>
    /// Variavel que indica que o jogador possui ou no os recursos necessrios.
    /// </returns>
    public static bool HasResource(ResourceType resource, int amount)
    {
        return Shared._currentResources[(int)resource] - amount >= 0;
    }

    /// <summary>
    /// Metodo responsvel de adicionar matrias-prima
    /// </summary>
    /// <param name="materialType">
    /// Tipo de Matria-prima
    /// </param>
    /// <param name="amount">
    /// Quantidade a ser adicionada
    /// </param>
    public static void AddRawMaterial(MaterialType materialType, int amount)
    {
        Shared.CurrentRawMaterial[(int)materialType] += amount;
        PlayerDataManager.Shared.CreateMaterialData(Shared.CurrentRawMaterial);
    }

    /// <summary>
    /// Metodo responsvel de remover matria-prima
    /// </summary>
    /// <param name="materialType">
    /// Tipo da matria-prima a ser removida
    /// </param>
    /// <param name="amount">
    /// Quantidade da matria a ser removida
    /// </param>
    /// <returns>
    /// Retorna qual a quantidade restante aps o calculo
    /// </returns>
    public static int GetRawMaterial(MaterialType materialType, int amount)
    {
        if (HasMaterial(materialType, amount))
        {
            Shared.CurrentRawMaterial[(int)materialType] -= amount;

            PlayerDataManager.Shared.CreateMaterialData(Shared.CurrentRawMaterial);
            return amount;
        }

        // If the request is short, everything remaining is handed out and the stock drops to 0.
        amount = Shared.CurrentRawMaterial[(int)materialType];
        Shared.CurrentRawMaterial[(int)materialType] = 0;

        PlayerDataManager.Shared.CreateMaterialData(Shared.CurrentRawMaterial);
        return amount;
    }

    /// <summary>
    /// Metodo responsvel de verificar se o usurio tem matria-prima
    /// </summary>
    /// <param name="materialType">
    /// Tipo de matria-prima
    /// </param>
    /// <param name="amount">
    /// Quantidade de matrias
    /// </param>
    /// <returns>
    /// Returno que indica se o jogador tem ou no as matrias necessrias
    /// </returns>
    public static bool HasMaterial(MaterialType materialType, int amount)
    {
        return Shared.CurrentRawMaterial[(int)materialType] - amount >= 0;
    }

    /// <summary>
    /// Metodo responsvel de adicionar Bens para o jogador
    /// </summary>
    /// <param name="goodsType">
    /// Tipo do Bem
    /// </param>
    /// <param name="amount">
    /// Quantidade de bens
    /// </param>
    public static void AddGoods(GoodsType goodsType, int amount)
    {
        Shared.CurrentGoods[(int)goodsType] += amount;
        PlayerDataManager.Shared.CreateGoodsData(Shared.CurrentGoods);
    }

    /// <summary>
    /// Metodo responsvel de remover bens do jogador
    /// </summary>
    /// <param name="goodsType">
    /// Tipo do Bem
    /// </param>
    /// <param name="amount">
    /// Quantdade a ser removida
    /// </param>
    /// <returns>
    /// Retorna a quantidade restante
    /// </returns>
    public static int GetGoods(GoodsType goodsType, int amount)
    {
        if (HasGoods(goodsType, amount))
        {
            Shared.CurrentGoods[(int)goodsType] -= amount;
            PlayerDataManager.Shared.CreateGoodsData(Shared.CurrentGoods);

            return amount;
        }

        // Same partial-withdrawal rule as raw materials: whatever remains is returned and the
        // stock becomes 0.
        amount = Shared.CurrentGoods[(int)goodsType];
        Shared.CurrentGoods[(int)goodsType] = 0;

        PlayerDataManager.Shared.CreateGoodsData(Shared.CurrentGoods);

        return amount;
    }

    /// <summary>
    /// Metodo responsvel de verificar se o jogador possui bens
    /// </summary>
    /// <param name="goodsType">
    /// Tipo do Bem
    /// </param>
    /// <param name="amount">
    /// Quantidade do bem a ser testado
    /// </param>
    /// <returns>
    /// Retorno se contm ou no os bens necessrios
    /// </returns>
    public static bool HasGoods(GoodsType goodsType, int amount)
    {
        return Shared.CurrentGoods[(int)goodsType] - amount >= 0;
    }
}
