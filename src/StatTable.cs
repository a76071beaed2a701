/*
 * Holds one int per member of the enum T_Stat, indexed by each member's integer value, with an
 * optional callback per slot that receives the slot index. Every Set and Copy writes the value
 * first and then invokes that slot's callback, so the callback sees the new value.
 */
using System;

public class StatTable< T_Stat> where T_Stat : struct, IConvertible, IComparable, IFormattable
{
	public delegate void OnStatChangeDelegate( int pStatIdx);
	
	private int mStatCount;
	protected int[] mStats;
	
	protected OnStatChangeDelegate[] mOnStatChangeDelegates;
	
	
	public StatTable()
	{
		// Sized by member count, so enum values must run 0 through count-1 for the index
		// conversions below to fit; three members give slots 0 to 2.
		mStatCount = Enum.GetValues(typeof(T_Stat)).Length;
		mStats = new int[ mStatCount];
		mOnStatChangeDelegates = new OnStatChangeDelegate[ mStatCount];
	}
	
	public int		aStatCount
	{
		get
		{
			return mStatCount;
		}
	}
	
	public OnStatChangeDelegate[]	aOnStatChangeDelegates
	{
		get
		{
			return mOnStatChangeDelegates;
		}
	}
	
	//------------ delegate methods ------------
	public void		SetStatChangeDelegate( T_Stat pStat, OnStatChangeDelegate pOnStatChangeDelegate)
	{
		int tStatIdx = Convert.ToInt32( pStat);
		// Replaces any earlier delegate for this slot rather than combining with it; passing null
		// removes it.
		mOnStatChangeDelegates[ tStatIdx] = pOnStatChangeDelegate;
	}
	
	/// <summary>
	/// Fires the slot's callback without changing the value, so listeners can be notified again.
	/// </summary>
	public void ValidateStatChangeLink( int pStatIdx)
	{
		if ( mOnStatChangeDelegates[ pStatIdx] != null)
			mOnStatChangeDelegates[ pStatIdx].Invoke( pStatIdx);
	}

	//------------ setter & getter methods ------------
	public int		Get( int pStatIdx)
	{
		return mStats[ pStatIdx];
	}
	
	public void		Set( int pStatIdx, int value)
	{
		mStats[ pStatIdx] = value;
		if ( mOnStatChangeDelegates[ pStatIdx] != null)
			mOnStatChangeDelegates[ pStatIdx].Invoke( pStatIdx);
	}
	
	public void		Set( T_Stat pStat, int value)
	{
		int tStatIdx = Convert.ToInt32( pStat);
		mStats[ tStatIdx] = value;
		if ( mOnStatChangeDelegates[ tStatIdx] != null)
			mOnStatChangeDelegates[ tStatIdx].Invoke( tStatIdx);
	}
	
	//------------ copy methods ------------
	public void		Copy( int pStatIdx, StatTable< T_Stat> pSetUpTable)
	{
		mStats[ pStatIdx] = pSetUpTable.mStats[ pStatIdx];
		
		if ( mOnStatChangeDelegates[ pStatIdx] != null)
			mOnStatChangeDelegates[ pStatIdx].Invoke( pStatIdx);
	}
	
	public void		Copy( T_Stat pStat, StatTable< T_Stat> pSetUpTable)
	{
		int tStatIdx = Convert.ToInt32( pStat);
		mStats[ tStatIdx] = pSetUpTable.mStats[ tStatIdx];
		
		if ( mOnStatChangeDelegates[ tStatIdx] != null)
			mOnStatChangeDelegates[ tStatIdx].Invoke( tStatIdx);
	}
		
	public void		Copy( StatTable< T_Stat> pStatTable)
	{
		// A mismatch is only logged; the loop still runs over this table's length and reads the
		// source at each index.
		if ( pStatTable.mStats.Length != mStats.Length)
		{
			Logger.LogError( "table length mismatch - " + this, false);
		}
		
		for ( int i = 0; i < mStats.Length; i++)
		{
			mStats[ i] = pStatTable.mStats[ i];
			
			if ( mOnStatChangeDelegates[ i] != null)
				mOnStatChangeDelegates[ i].Invoke( i);
		}
	}
	
}
