namespace TalreLin.Algebra
{
    /// <summary>
    /// Holds the app's version, build number and build id as static strings; the private
    /// constructor prevents creating instances.
    /// </summary>
    public class Version {
        private Version()
        {
        }

        public static readonly string version = "1.3.1";
        public static readonly string buildNumber = "1.3.84.99";
        public static readonly string buildId = "99";
    }
}
