/*
 * Integer point on the X/Z ground plane with component-wise arithmetic, conversions to and from
 * Unity vectors, and angle-based helpers that take their trigonometry from MathUtil. World
 * positions become coordinates by multiplying by cToCoord and truncating, and go back by
 * multiplying by cToWorld, so one world unit spans 1000 coordinate steps. The Rough methods get an
 * angle from MathUtil.RoughAtan2 or from the caller, then rebuild the components from MilliSin and
 * MilliCos, dividing by 1000 only after multiplying. ToString writes "(x,z)", the form that Parse
 * and NewParse read back.
 */
using UnityEngine;

[System.Serializable]
public struct CoordXZ
{
    public static CoordXZ zero = new CoordXZ( 0, 0 );
    public static CoordXZ MinValue = new CoordXZ( int.MinValue, int.MinValue );
    public static CoordXZ MaxValue = new CoordXZ( int.MaxValue, int.MaxValue );

    public const float cToCoord = 1000.0f;
    public const float cToWorld = 1.0f / cToCoord;

    public int x;
    public int z;

    public CoordXZ( int pX, int pZ ) { x = pX; z = pZ; }
    public static CoordXZ operator - ( CoordXZ pA ) { return new CoordXZ( -pA.x, -pA.z ); }
    public static CoordXZ operator - ( CoordXZ pA, CoordXZ pB ) { return new CoordXZ( pA.x - pB.x, pA.z - pB.z ); }
    public static bool operator != ( CoordXZ pLhs, CoordXZ pRhs ) { return ( pLhs.x != pRhs.x || pLhs.z != pRhs.z ); }
    public static CoordXZ operator * ( int pD, CoordXZ pA ) { return new CoordXZ( pD * pA.x, pD * pA.z ); }
    public static CoordXZ operator * ( CoordXZ pA, int pD ) { return new CoordXZ( pA.x * pD, pA.z * pD ); }
    public static CoordXZ operator / ( CoordXZ pA, int pD ) { return new CoordXZ( pA.x / pD, pA.z / pD ); }
    public static CoordXZ operator + ( CoordXZ pA, CoordXZ pB ) { return new CoordXZ( pA.x + pB.x, pA.z + pB.z ); }
    public static bool operator == ( CoordXZ pLhs, CoordXZ pRhs ) { return ( pLhs.x == pRhs.x && pLhs.z == pRhs.z ); }
    /// <summary>
    /// Equals agrees with == for boxed values, and returns false for null or any other type.
    /// </summary>
    public override bool Equals(object other) { return other is CoordXZ && this == (CoordXZ)other; }
    public override int GetHashCode()
    {
        // Equal coordinates always give equal hashes. For (2,3), integer division gives a = 3 +
        // 3/2 = 4, so the hash is 2 + 16 = 18.
        int a = z + ( x + 1 ) / 2;
        return x + a * a;
    }
    public static CoordXZ Max( CoordXZ pLhs, CoordXZ pRhs ) { return new CoordXZ( Mathf.Max( pLhs.x, pRhs.x ), Mathf.Max( pLhs.z, pRhs.z ) ); }
    public static CoordXZ Min( CoordXZ pLhs, CoordXZ pRhs ) { return new CoordXZ( Mathf.Min( pLhs.x, pRhs.x ), Mathf.Min( pLhs.z, pRhs.z ) ); }

    public static CoordXZ FromVector2( Vector2 pVector2 ) { return new CoordXZ( (int)pVector2.x, (int)pVector2.y ); }
    /// <summary>
    /// FromVectorXY reads Vector3.y into z. All the casts truncate toward zero, so 2.9 becomes 2
    /// and -2.9 becomes -2.
    /// </summary>
    public static CoordXZ FromVectorXY( Vector3 pVector3 ) { return new CoordXZ( (int)pVector3.x, (int)pVector3.y ); }
    public static CoordXZ FromVectorXZ( Vector3 pVector3 ) { return new CoordXZ( (int)pVector3.x, (int)pVector3.z ); }

    public static Vector2 ToVector2( CoordXZ pCoord ) { return new Vector2( (float)pCoord.x, (float)pCoord.z ); }
    /// <summary>
    /// Places z in the Y component and sets Z to 0, which mirrors FromVectorXY.
    /// </summary>
    public static Vector3 ToVectorXY( CoordXZ pCoord ) { return new Vector3( (float)pCoord.x, (float)pCoord.z, 0.0f ); }
    public static Vector3 ToVectorXZ( CoordXZ pCoord ) { return new Vector3( (float)pCoord.x, 0f, (float)pCoord.z ); }

    /// <summary>
    /// Scales before truncating, so a world x of 1.5 gives 1500 and -0.0015 gives -1. The world Y
    /// is dropped.
    /// </summary>
    public static CoordXZ ToCoord( Vector3 pWorld ) { return new CoordXZ( (int)( pWorld.x * cToCoord ), (int)( pWorld.z * cToCoord ) ); }
    /// <summary>
    /// Reverses the scale, so 1500 becomes 1.5. Y is 0 unless the overload below supplies it.
    /// </summary>
    public static Vector3 ToWorld( CoordXZ pCoord ) { return new Vector3( pCoord.x * cToWorld, 0.0f, pCoord.z * cToWorld ); }
    public static Vector3 ToWorld( CoordXZ pCoord, float pWorldY ) { return new Vector3( pCoord.x * cToWorld, pWorldY, pCoord.z * cToWorld ); }

    public int SqrMagnitude() { return x * x + z * z; }
    public int RoughMagnitude() { return MathUtil.RoughSqrt( x * x + z * z ); }
    public int RoughDirectionY()
    {
        int lTheta = MathUtil.RoughAtan2( x, z );
        return lTheta;
    }

    public void RoughNormalize( int pSize )
    {
        // x takes the sine term and z the cosine term, matching the argument order RoughAtan2(x,
        // z), so the heading is kept and pSize sets the length. Only this instance changes.
        int lTheta = MathUtil.RoughAtan2( x, z );
        x = pSize * MathUtil.MilliSin( lTheta ) / 1000;
        z = pSize * MathUtil.MilliCos( lTheta ) / 1000;
    }

    public static CoordXZ RoughNormalize( CoordXZ pVector, int pSize )
    {
        int lTheta = MathUtil.RoughAtan2( pVector.x, pVector.z );
        return new CoordXZ
        (
            pSize * MathUtil.MilliSin( lTheta ) / 1000,
            pSize * MathUtil.MilliCos( lTheta ) / 1000
        );
    }

    public static CoordXZ RoughRotationVector( CoordXZ pVector, int pRotationAngle )
    {
        // Uses the same sine-on-x convention. Both products are summed before the single division
        // by 1000, so each component is truncated once.
        return new CoordXZ
        (
            ( pVector.z * MathUtil.MilliSin( pRotationAngle ) + pVector.x * MathUtil.MilliCos( pRotationAngle ) ) / 1000,
            ( pVector.z * MathUtil.MilliCos( pRotationAngle ) - pVector.x * MathUtil.MilliSin( pRotationAngle ) ) / 1000
        );
    }

    public static CoordXZ RoughDirectionVector( int pDirectionY, int pSize )
    {
        return new CoordXZ
        (
            pSize * MathUtil.MilliSin( pDirectionY ) / 1000,
            pSize * MathUtil.MilliCos( pDirectionY ) / 1000
        );
    }

    public static CoordXZ RoughLerp( CoordXZ pFrom, CoordXZ pTo, int pFactor, int pBase )
    {
        return new CoordXZ( MathUtil.RoughLerp( pFrom.x, pTo.x, pFactor, pBase ), MathUtil.RoughLerp( pFrom.z, pTo.z, pFactor, pBase ) );
    }

	public static CoordXZ Lerp( CoordXZ pFrom, CoordXZ pTo, float t )
	{
        // Mathf.Lerp clamps t to 0..1 and the cast truncates, so going from 0 to 10 at t = 0.25
        // gives 2.
        return new CoordXZ( (int)Mathf.Lerp( pFrom.x, pTo.x, t ), (int)Mathf.Lerp( pFrom.z, pTo.z, t ) );
	}

    public void Parse( string pCoordString )
    {
        // Drops the first and last characters and splits on commas, so "(3,-4)" yields "3" and
        // "-4". int.Parse throws on non-numeric text.
        string[] lSplit = pCoordString.Substring( 1, pCoordString.Length - 2 ).Split( ',' );

        x = int.Parse( lSplit[ 0 ] );
        z = int.Parse( lSplit[ 1 ] );
    }

    /// <summary>
    /// Parses the same way as Parse but returns a new value instead of changing this one.
    /// </summary>
    public static CoordXZ NewParse( string pCoordString )
    {
        string[] lSplit = pCoordString.Substring( 1, pCoordString.Length - 2 ).Split( ',' );

        int lX = int.Parse( lSplit[ 0 ] );
        int lZ = int.Parse( lSplit[ 1 ] );
        return new CoordXZ(lX,lZ);
    }

    public override string ToString() { return string.Format( "({0},{1})", x, z ); }
    public string ToString( string pFormat ) { return string.Empty; }
}
