/// <summary>
/// Two integer codes: PickUpItem is 0 and Shoot is 1.
/// </summary>
public static class PointerTypes
{
    public const int PickUpItem = 0;
    public const int Shoot = 1;
}
