
public class TakeAllCustomer : Customer
{
}
