/// <summary>
/// A TargetFollower whose Reset also sets IsStopped back to false.
/// </summary>
public class JumpToTargetBehaviour : TargetFollower
{
    public override void Reset()
    {
        base.Reset();
        IsStopped = false;
    }
}
