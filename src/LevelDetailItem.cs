using System;

/// <summary>
/// One map made in the editor, stored locally and on the server. id 0 means not uploaded yet.
/// </summary>
[Serializable]
public class LevelDetailItem
{
    public int id;
    public int localId;
    public string name;
    public string author;
    public string tile_items;
}
