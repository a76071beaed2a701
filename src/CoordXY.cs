/// <summary>
/// Fixed-point position of the jump simulation, 1000 per world unit like CoordXZ.
/// </summary>
[System.Serializable]
public struct CoordXY
{
	public int x;
	public int y;

	public CoordXY(int pX, int pY) { x = pX; y = pY; }
}
