/// <summary>
/// Effect row; BoostCustomer reads Time and Attr1–Attr3 as its spawn settings.
/// </summary>
public class CharacterEffectConfig:Config
{
    public int TranslateID;
    public int EffType;
    public int Time;
    public int Attr1;
    public int Attr2;
    public int Attr3;
    public int IsUnlimited;
}
