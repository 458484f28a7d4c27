using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class CreateGameManager : SingletonMono<CreateGameManager>
{
    public LevelData levelData;
    public LevelListWindow levelListWindow;
    public GComponent _guideLayer;

    public void showList(List<int> mapIds) { }

    public void showTip(string text) { }

    public void refreshPlaceTile() { }

    public void setTileItems(string tileItems) { }

    public void submitMap() { }

    public void submitLevelMap() { }
}
