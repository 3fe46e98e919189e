namespace TalreLin.Algebra.App
{
    using Ralvania.Profiles;
    using UniRx;
    using global::Zenject;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// This class represents the application context. It is the service layer. 
    /// So all service that must be provide to Profile context, or all service that call an other context.
    /// </summary>
    public class DefaultServiceLayer : IAppContextServiceLayer
    {
        /// <summary>
        /// Marks the app as running with its own local profile and the features enabled below.
        /// </summary>
        readonly DiContainer container;

        public bool CanShowParentArea()
        {
            return true;
        }
        /// <summary>
        /// The parent area of this standalone app is the about screen.
        /// </summary>
        public void GoToParentArea()
        {
            SceneManager.LoadScene("ScAbout");
        }
        public bool CanShowProfileSessionMenu()
        {
            return false;
        }
        public bool CanShowRateAppDialog()
        {
            return false;
        }
        public bool CanShowAppsHub()
        {
            return false;
        }
        public bool CanShowOptionsMenu()
        {
            return true;
        }
        public bool CanShowQuitButton()
        {
            return true;
        }
        public bool UsesExternalProfile()
        {
            return false;
        }

        /// <summary>
        /// Fixed profile created with every instance, independent of any account.
        /// </summary>
        readonly IProfile profile = new Profile("auto", "auto");

        public IProfile Profile => this.profile;
    }
}
