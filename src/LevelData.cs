using System;
using System.Collections.Generic;

/// <summary>
/// The editor's local maps and levels.
/// </summary>
[Serializable]
public class LevelData
{
    public List<LevelDetailItem> maps = new List<LevelDetailItem>();
    public List<TotalLevelDetailItem> levels = new List<TotalLevelDetailItem>();

    public int createLocalId()
    {
        return 0;
    }

    public void addLevel(TotalLevelDetailItem level) { }

    public void saveToLocal() { }
}
