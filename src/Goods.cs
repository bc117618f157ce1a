using UnityEngine;

/// <summary>
/// Estrutura de Bens em Objeto
/// </summary>
[System.Serializable]
public class Goods {
	/// <summary>
	/// Tipo de Bem
	/// </summary>
	public GoodsType Type;
	
	/// <summary>
	/// Quantidade de Bem
	/// </summary>
	public int Amount;
	
	/// <summary>
	/// Metodo que converte o bem em string
	/// </summary>
	/// <returns>
	/// Retorno em string
	/// </returns>
	/// <param name='type'>
	/// Tipo de Bem
	/// </param>
	public static string ConvertToString(GoodsType type)
	{
		// Returns a localization key, and an empty string for any type not listed.
		switch(type)
		{
			case GoodsType.Culture:
				return "STRING_CULTURE";
			case GoodsType.Drink:
				return "STRING_DRINK";
			case GoodsType.Education:
				return "STRING_EDUCATION";
			case GoodsType.Faith:
				return "STRING_FAITH";
			case GoodsType.Food:
				return "STRING_FOOD";
			default:
				return string.Empty;
		}
	}
}
