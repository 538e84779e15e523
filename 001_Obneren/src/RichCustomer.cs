
public class RichCustomer : Customer
{
}
