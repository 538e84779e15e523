using System;

/// <summary>
/// Item or dish definition; Name and Description are text IDs.
/// </summary>
public class ItemConfig : Config
{
    /// <summary>
    /// Points to the item this one upgrades into.
    /// </summary>
    public int NextId; //升级得到的下一个ItemID
    public int Name;
    public int Description;
    public int ItemType;
    public int Type;
    public int ThemeType;
    public int HideType;
    /// <summary>
    /// Packed strings listing names with counts.
    /// </summary>
    public string HideDishInfo; //菜品盒子所需菜品名称及数量
    public string HideItemInfo; //菜品盒子所需Item名称及数量
    public string IconPath;
    public string SpritePath;
    public int UnlockScore; //累计获得分数解锁
    public int UnlockMoney; //消耗金币解锁
    public string UnlockDishes; //消耗菜品&数量解锁，菜品报名+数量
    public int MakeTime; //制作时间
    public int Price; //出售价格
    public int EatTime; //顾客吃饭时间
    public float OrderTime; //出餐需求等待时间
    public int StarEffectID; //解锁等级
    public int Score; //解锁所需积分
    public int Tip; //出餐获得小费
    public float DecCustomerEatTime; // 顾客用餐时间减少时间
    public float DecCleanTime; // 餐桌清理减少时间
    /// <summary>
    /// Above this multiple of the base tip, the tip becomes a multi-tip.
    /// </summary>
    public float MaxTip; // 菜的最大基础小费倍数，当大于该倍数后变成多倍小费
    public float MakeEffect; // 菜品多倍制作概率
    public int DecCustomerShowTime; // 减少顾客点单时间
    public int UpCustomerWaitTime; // 增加顾客等待时间
    public string FishingCustomers; // 补充顾客
    public float DecOrderTime; //菜品需求等待减少时间
    public float CleanTime;
}
