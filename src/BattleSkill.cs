// A book or skill name and its level: an NPC's books and skills, or a unit's skills in battle
public class BattleSkill
{
    public string Name;
    public int Level;

    public BattleSkill()
    {
    }

    public BattleSkill(string name, int level)
    {
        Name = name;
        Level = level;
    }
}
