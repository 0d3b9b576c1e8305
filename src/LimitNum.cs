// A name and a number: market goods and their price, or an equipment or book requirement
public class LimitNum
{
    public string Name;
    public int Num;

    public LimitNum()
    {
    }

    public LimitNum(string name, int num)
    {
        Name = name;
        Num = num;
    }
}
