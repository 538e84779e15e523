/*
 * AI weight row per GroupID and Type: pass, add, give-up, follow and after-round follow weights.
 */
using System;

public class PokeAIConfig : Config
{
    public int GroupID;
    public int Type;
    public int PassWeight;
    public int AddWeight;
    public int GiveUpWeight;
    public int AfterRoundFollowWeight;
    public int FollowWeight;
}
