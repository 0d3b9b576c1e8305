using System.Collections.Generic;

// A map entry, a place or a person, with the names of the entries it contains
public class Map
{
    public string Name;
    public string Kind;
    public List<string> Content = new List<string>();

    public Map()
    {
    }
}
