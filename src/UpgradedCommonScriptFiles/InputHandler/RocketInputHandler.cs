/// <summary>
/// Reports a sideways acceleration and four yes/no wishes: turn left, turn right, move forward,
/// nitro.
/// </summary>
public interface RocketInputHandler
{
    float getXAcceleration();

    bool wantsToRotateLeft();

    bool wantsToRotateRight();

    bool playerWantsToMoveForward();

    bool playerWantsToUseNitro();
}
