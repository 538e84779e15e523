
public class Employee : NormalQController
{
}
