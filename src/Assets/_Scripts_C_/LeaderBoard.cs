/// <summary>
/// An empty class with no fields, methods or behavior of its own.
/// </summary>
public class LeaderBoard
{
}
