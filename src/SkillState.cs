// One entry of Skill.State: a buff the skill may put on its target or on its user
public class SkillState
{
    public string Name;
    public string Target;
    public double Possibility;
    public int Layer;

    public SkillState()
    {
    }
}
