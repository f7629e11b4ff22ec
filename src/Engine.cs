/// <summary>
/// An engine of the game, known by its tag.
/// </summary>
public interface Engine
{
    string getTag();
}
