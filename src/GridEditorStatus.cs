/// <summary>
/// Defines two states; Nothing is zero and so is the default enum value.
/// </summary>
public enum GridEditorStatus {
	Nothing, 
	Editing
}
