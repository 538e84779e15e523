/*
 * Achievement row: APIName, PchName, type, value string and demo flag.
 */
using System;

[Serializable]
public class SteamAchievementConfig : Config
{
    public string APIName;
    public string PchName;   
    
    public SteamAchievementType Type;
    public string Value;

    public bool IsDemo;
}
