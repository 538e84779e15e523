using QFramework;

public class CustomerModel : AbstractModel
{
    protected override void OnInit() { }
}
