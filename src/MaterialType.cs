/// <summary>
/// Nothing is set to minus one, so Grain takes zero, Water one and Marble four.
/// </summary>
public enum MaterialType {
	Nothing = -1,
	Grain,
	Water,
	Paper,
	Ink,
	Marble
}
