/// <summary>
/// Kinds of building; Player switches on Residence and Workshop to choose which panels to close.
/// </summary>
public enum BuildingType
{
	Residence,
	Workshop,
	Scenario
}
