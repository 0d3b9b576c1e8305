using System;

// One running hang-up card and the experience it gives once Endtime is reached
public class GuajiSlot
{
    public string Name;
    public int Exp;
    public DateTime Starttime;
    public DateTime Endtime;

    public GuajiSlot()
    {
    }

    public GuajiSlot(string name, int exp, DateTime starttime, DateTime endtime)
    {
        Name = name;
        Exp = exp;
        Starttime = starttime;
        Endtime = endtime;
    }
}
