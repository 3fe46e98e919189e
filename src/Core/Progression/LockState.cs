namespace TalreLin.Algebra.Core.Progression
{
    public enum LockState
    {
        Locked,
        Opened,
        Won,
        // A won level is complete and shows its stars: the three names are one state.
        Completed = Won,
        Unlocked = Won
    }
}
