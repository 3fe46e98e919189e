namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    /// <summary>
    /// DoAction and OnGUI return false once the action is finished. The base finishes immediately
    /// in neither, because both return true.
    /// </summary>
    public class ActionBase
    {
        public virtual void StartAction()
        {
        }

        public virtual bool DoAction()
        {
            return true;
        } // Retourne False si action finie

        public virtual bool OnGUI()
        {
            return true;
        }  // Retourne False si action finie

        public virtual void EndAction()
        {
        }
    }
}
