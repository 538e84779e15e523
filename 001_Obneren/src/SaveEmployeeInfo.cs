
public class SaveEmployeeInfo
{
}
