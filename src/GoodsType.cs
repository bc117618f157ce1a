/// <summary>
/// Defines five goods kinds with implicit values, from Food at zero to Culture at four.
/// </summary>
public enum GoodsType {
	Food, 
	Drink, 
	Faith, 
	Education,
	Culture
}
