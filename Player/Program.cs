// The start: does what Unity does when the built game starts (placeholder until the engine exists).
public static class Program
{
	public static int Main(string[] pArgs)
	{
		return 0;
	}
}
