/*
 * Screw skill row: integer Type and a Cost string.
 */
using System;

public class ScrewSkillConfig : Config
{
    public int Type;
    public string Cost;
}
