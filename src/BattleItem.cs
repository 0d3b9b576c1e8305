// An item name and count: an NPC's stealable items, or a medicine slot in battle
public class BattleItem
{
    public string Name;
    public int Num;

    public BattleItem()
    {
    }

    public BattleItem(string name, int num)
    {
        Name = name;
        Num = num;
    }
}
