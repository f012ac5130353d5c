/// <summary>
/// Holds one build slot: its type, its index, and whether it is unlocked.
/// </summary>
[System.Serializable]
public class Slots
{
    public int buildType;
    public int buildIndex;
    public bool unlocked;
}
