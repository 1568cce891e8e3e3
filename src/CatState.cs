/// <summary>
/// The kitten's modes; CatController's Update runs the one it is in.
/// </summary>
public enum CatState
{
    Walk,
    Prepare,
    Fly,
    Hang,
    Ragdoll,
    Restoring
}
