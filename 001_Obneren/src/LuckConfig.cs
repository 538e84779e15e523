/*
 * Luck row: type, weight, boost time and ticket, money, skill and DLC flag.
 */
using System;

public class LuckConfig : Config
{
    public int Type;
    public int Describe;
    public int Weight;
    public int BoostTime;
    public int BoostTicket;
    public int Money;
    public int Skill;
    public bool IsDlc;
}
