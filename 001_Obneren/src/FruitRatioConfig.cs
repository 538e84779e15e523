/*
 * Per-group fruit row: type, ratio, initial weight and three count-string/ratio pairs.
 */
using System;

public class FruitRatioConfig : Config
{
    public int GroupId;
    public FruitType Type;
    public int Ratio;
    public int InitWeight;
    public string Counts1;
    public int Ratio1;
    public string Counts2;
    public int Ratio2;
    public string Counts3;
    public int Ratio3;
}
