/// <summary>
/// Names the four states a cat can be in.
/// </summary>
public enum SFCatState
{
    Grabbed,
    Pulled,
    Released,
    Idle
}
