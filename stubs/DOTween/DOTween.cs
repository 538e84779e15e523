// Stand-in for DOTween (DG.Tweening): skeleton.
namespace DG.Tweening
{
    public class Tween { }
    public class Tweener : Tween { }
    public class Sequence : Tween { }
}
