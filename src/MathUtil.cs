using System;

/// <summary>
/// Whole-number math for CoordXZ: angles in degrees, sines and cosines in thousandths.
/// </summary>
public class MathUtil
{
	private static readonly int[] sMilliSin = _MakeMilliSinTable();

	private static int[] _MakeMilliSinTable()
	{
		int[] lTable = new int[91];
		for (int i = 0; i <= 90; ++i)
			lTable[i] = (int)Math.Round(Math.Sin(i * Math.PI / 180.0) * 1000.0);
		return lTable;
	}

	public static int MilliSin(int pAngle)
	{
		int lAngle = ((pAngle % 360) + 360) % 360;
		if (lAngle <= 90) return sMilliSin[lAngle];
		if (lAngle <= 180) return sMilliSin[180 - lAngle];
		if (lAngle <= 270) return -sMilliSin[lAngle - 180];
		return -sMilliSin[360 - lAngle];
	}

	public static int MilliCos(int pAngle)
	{
		return MilliSin(pAngle % 360 + 90);
	}

	/// <summary>
	/// The angle of (x, y) from the x axis toward the y axis, rounded to a degree in -180..180.
	/// </summary>
	public static int RoughAtan2(int y, int x)
	{
		return (int)Math.Round(Math.Atan2(y, x) * 180.0 / Math.PI);
	}

	/// <summary>
	/// The whole square root, rounded down; 0 for values of 0 or less.
	/// </summary>
	public static int RoughSqrt(int pValue)
	{
		if (pValue <= 0)
			return 0;
		long lRoot = (long)Math.Sqrt(pValue);
		while (lRoot * lRoot > pValue) --lRoot;
		while ((lRoot + 1) * (lRoot + 1) <= pValue) ++lRoot;
		return (int)lRoot;
	}

	public static int RoughLerp(int pFrom, int pTo, int pFactor, int pBase)
	{
		return (int)(pFrom + (long)(pTo - pFrom) * pFactor / pBase);
	}
}
