/*
 * Holds one shared array of ten texture name slots, all null until assigned.
 */
namespace TalreLin.Algebra.Core.Display
{
    public class DragonTextureUtility
    {
        public static readonly string[] dragonTextureNames = new string[10];
    }
}
