// A buff on a battle unit and its layers; run time only, never saved
public class BattleBuff
{
    public string Name;
    public int Layer;

    public BattleBuff(string name, int layer)
    {
        Name = name;
        Layer = layer;
    }
}
