// Stand-in for Arabic Support for Unity (ArabicSupport.ArabicFixer): text passes through unchanged.
namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			return str;
		}
	}
}
