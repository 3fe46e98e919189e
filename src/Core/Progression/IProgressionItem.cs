/*
 * Something with a settable lock state and a read-only star count.
 */
namespace TalreLin.Algebra.Core.Progression
{
    public interface IProgressionItem
    {
        LockState LockState { get; set; }
        int Stars { get; }
    }
}
