/*
 * AI weight row per GroupID and Type: pass, add, give-up and follow weights.
 */
using System;

public class PockAIConfig : Config
{
    public int GroupID;
    public int Type;
    public int PassWeight;
    public int AddWeight;
    public int GiveUpWeight;
    public int FollowWeight;
}
