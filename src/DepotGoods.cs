// Depot goods (Price is the unit price) or a mission reward (Price is the reward type code)
public class DepotGoods
{
    public string Name;
    public int Price;
    public int Num;

    public DepotGoods()
    {
    }

    public DepotGoods(string name, int price, int num)
    {
        Name = name;
        Price = price;
        Num = num;
    }
}
