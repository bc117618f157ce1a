/// <summary>
/// Defines two language values: English is zero and the default, and Portugues is one.
/// </summary>
public enum Language {
	English, 
	Portugues
}
