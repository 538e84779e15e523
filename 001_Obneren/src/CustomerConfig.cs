/*
 * Table row for one customer kind: group, art and animator, move speed, wait and eat times, a
 * selection weight and a drop-info string.
 */
using System;

public class CustomerConfig : Config
{
    public int TranslateID;
    public int GroupID;
    public string Name;
    public int Type;
    public string ArtPath;
    public string Animator;
    public int LikeGroupID;
    public int CustomerEffID;
    public float CustomerMoveSpeed;
    public int WaitTime;
    public int WaitCookTime;
    public int EatTime;
    public int Weight;                                  //游客权重
    public string DropInfo;                             //掉落信息
}
