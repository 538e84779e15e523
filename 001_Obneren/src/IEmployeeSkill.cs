/// <summary>
/// Employee skill contract: Init binds the skill to its employee, then OnUpdate runs each tick.
/// </summary>
public interface IEmployeeSkill
{
    void Init(Employee employee);
    void OnUpdate();
}
