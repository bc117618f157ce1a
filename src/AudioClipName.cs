/// <summary>
/// Lists seven audio clip names, from build-mode and click sounds to residence upgrade.
/// </summary>
public enum AudioClipName
{
	BuildMode,
	Click,
	Dialog,
	Money,
	PopIn,
	PopOut,
	ResidenceUpgrade
}
