/*
 * Reads a CSV text resource named by cCSVTablePath into a CSVTable indexed by the "Key" column,
 * then serves typed lookups from its "Value" column. Construction runs Load, so the resource is
 * read when the singleton is first created through get or CreateSingleton.
 */
using UnityEngine;

public class Config
{
	public static readonly string cCSVTablePath = "ConfigCSV";
	
	private static readonly string cKeyColumnName = "Key";
	private static readonly string cValueColumnName = "Value";
	
	//---------- singleton ------------
	private static Config sInstance;
	public static Config	@get
	{
		get
		{
			if ( sInstance == null)
				CreateSingleton();
			return sInstance;
		}
	}
	/// <summary>
	/// Replaces any existing instance, so calling it again reloads the resource into a fresh
	/// object.
	/// </summary>
	public static void CreateSingleton()
	{
		sInstance = new Config();
	}	
		
	private CSVTable mCSVTable;
	private string mValueColumnName;
	
	
	public Config()
	{
		Load();
	}
	
	
	public void Load()
	{
		string fileContents = ResourceUtil.LoadString( cCSVTablePath);
		
		mCSVTable = new CSVTable();
		mCSVTable.Load( fileContents, cKeyColumnName);
		
		mValueColumnName = cValueColumnName;
	}
	
	public string GetStringValue( string pKey)
	{
		return mCSVTable.GetStringValue( pKey, mValueColumnName);
	}
	
	public float GetFloatValue( string pKey)
	{
		return mCSVTable.GetFloatValue( pKey, mValueColumnName);
	}
	
	public int GetIntValue( string pKey)
	{
		return mCSVTable.GetIntValue( pKey, mValueColumnName);
	}
	
	public int GetMilliIntValue( string pKey)
	{
		return mCSVTable.GetMilliIntValue( pKey, mValueColumnName);
	}
	
}
