/*
 * Extension form of MathUtility.Within, so any int can call it directly.
 */
namespace TalreLin.Algebra.Utilities
{
	public static class IntExtension
	{
		public static int Within(this int _Val, int _Min, int _Max)
		{
			return MathUtility.Within(_Val, _Min, _Max);
		}
	}
}
