/*
 * Fruit skill row: group, type, value string, head info, weight and two float times.
 */
using System;

public class FruitSkillConfig : Config
{
    public int GroupId;
    public FruitSkillType Type;
    public string Value;
    public string HeadInfo;
    public int Weight;
    public float LightTime;
    public float ZhaocaimaoTime;
}
