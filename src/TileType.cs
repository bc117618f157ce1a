/// <summary>
/// Defines eight tile kinds valued zero to seven, from Nothing at zero to Special at seven.
/// </summary>
public enum TileType {
	Nothing, 
	Wood, 
	Stone,
	Building,
	BlockMovement,
	BlockPlayerMovement,
	BlockBuilding,
	Special
}
