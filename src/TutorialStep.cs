/// <summary>
/// Plain data for one tutorial step; index defaults to -1 and the strings to empty.
/// </summary>
public class TutorialStep
{
    public int index = -1;
    public string spineAsset = string.Empty;
    public string animationLabel = string.Empty;
    public string popupAsset = string.Empty;
    public string popupText = string.Empty;
    public int[][] logicalMap;
}
