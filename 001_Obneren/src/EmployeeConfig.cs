/*
 * Employee row with integer Name, Job and Describe fields, art and animator paths, unlock
 * condition and money, score, star-effect group and move speed.
 */
using System;
using UnityEngine;

public class EmployeeConfig : Config
{
        public int Name;
        public int Job;
        public int Describe;
        public string ArtPath;
        public string Animator;
        public int Type;
        public int Condition;
        public int ConditionValue;
        public int ConditionDes;
        public int UnlockMoney;
        public int Score;
        public int StarEffectGroupID;
        public float MoveSpeed;
}
