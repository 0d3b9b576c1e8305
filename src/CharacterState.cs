// One entry of the character's State list: a food buff such as 饱腹 and its layer count
public class CharacterState
{
    public string Name;
    public int Level;

    public CharacterState()
    {
    }
}
