/// <summary>
/// One method that takes a message string meant for the player.
/// </summary>
public interface PlayerNotifier {
	void notifyPlayer(string message);
}
