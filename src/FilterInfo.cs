/// <summary>
/// Holds one filter variant read from the JSON data; DecoratePart starts as an empty array rather
/// than null.
/// </summary>
public class FilterInfo
{
    public int FilterId;
    public string FilterSetName;
    public string FilterIcon;
	public bool IsLocked;
    public string AudioName;
    public string FilterShaderName;
    public DecoratePart[] DecoratePart;
    public string BlendImageName;
    public string VignetteName;
    public string ParticleName;
    public bool openMouthVOPlayed;
    public bool closeMouthVOPlayed;

    public FilterInfo()
    {
        DecoratePart = new DecoratePart[0];
    }
}
