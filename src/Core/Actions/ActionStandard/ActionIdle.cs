/*
 * Never finishes by itself: DoAction always returns true. One shared instance is kept in a static
 * field.
 */
namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    public class ActionIdle : ActionBase
    {
        public static ActionIdle actionIdle = new ActionIdle();

        public override bool DoAction()
        {
            return true;
        }
    }
}
