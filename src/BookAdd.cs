// One entry of Book.Add: the stat a book raises and its gain per book level
public class BookAdd
{
    public string Name;
    public double[] Num = new double[0];

    public BookAdd()
    {
    }
}
