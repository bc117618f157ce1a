using UnityEngine;

/// <summary>
/// Classe de Material em Objeto
/// </summary>
[System.Serializable]
public class RawMaterial  {
	/// <summary>
	/// Tipo de Matria-Prima
	/// </summary>
	public MaterialType Type;
	
	/// <summary>
	/// Quanitdade de Matria-Prima
	/// </summary>
	public int Amount;
	
	/// <summary>
	/// Mtodo para converter Matria-prima em String
	/// </summary>
	/// <returns>
	/// Retorno em String
	/// </returns>
	/// <param name='type'>
	/// Tipo de Matria-Prima
	/// </param>
	public static string ConvertToString(MaterialType type)
	{
		// Returns a localization key, and an empty string for any type not listed.
		switch(type)
		{
			case MaterialType.Grain:
				return "STRING_GRAIN";
			case MaterialType.Ink:
				return "STRING_INK";
			case MaterialType.Marble:
				return "STRING_MARBLE";
			case MaterialType.Paper:
				return "STRING_PAPER";
			case MaterialType.Water:
				return "STRING_WATER";
			default:
				return string.Empty;
		}
	}
}
