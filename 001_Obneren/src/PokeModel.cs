/*
 * Holds persisted Poke mode state: difficulty and star as storage-backed bindable properties, plus
 * six local money slots loaded from storage. On init, a saved list with fewer than six entries is
 * replaced by six zeros and written back, so later code can index slots 0 to 5.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;

public class PokeModel : AbstractModel
{
    public List<int> lstLocalMoney = new BindableProperty<List<int>>(null);
    public BindableProperty<int> CurDiff = new BindableProperty<int>(1);
    public BindableProperty<int> CurStar = new BindableProperty<int>(0);

    private IStorage _storage;

    protected override void OnInit()
    {
        _storage = this.GetUtility<IStorage>();
        _storage.InitValue(CurDiff, nameof(CurDiff), 1);
        _storage.InitValue(CurStar, nameof(CurStar), 0);
        lstLocalMoney = _storage.Load("lstLocalMoney", new List<int>());
        if (lstLocalMoney.Count < 6)
        {
            lstLocalMoney.Clear();
            for (int i = 0; i < 6; i++)
            {
                lstLocalMoney.Add(0);
            }
            SaveLocalMoney();
        }
    }

    public void SaveLocalMoney()
    {
        _storage = this.GetUtility<IStorage>();
        _storage.Save("lstLocalMoney", lstLocalMoney);
    }
}
