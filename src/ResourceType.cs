/// <summary>
/// Defines three resource colors with values zero to two: Yellow, Green and Grey.
/// </summary>
public enum ResourceType {
	Yellow, 
	Green, 
	Grey
}
