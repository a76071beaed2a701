/*
 * Lazily created singleton base for table classes. A subclass sets aCSVReaderDelegate and then
 * calls Load, which fetches the CSV text through the patch manager, parses it and hands every row
 * with its index to the delegate.
 */
using System;

public class CSVTableSingleton<T> where T : class, new() {
    protected static T sInstance;
    
    public static T get {
        get {
            if (sInstance == null) {
                CreateSingleton();
            }
            
            return sInstance;
        }
    }

    public Action<CSVRow, int> aCSVReaderDelegate { get; set; }
    
    public static void CreateSingleton() {
        sInstance = new T();
    }
    
    protected void Load(string pCSVTablePath) {
        CSVObject lCSVObject = new CSVObject();
        string lCSVText = GameManager.main.vPatchMgr.LoadCSVText(pCSVTablePath);
        
        lCSVObject.LoadCSV(lCSVText, 0);

        for (int i = 0; i < lCSVObject.RowNum; i++) {
            CSVRow lRow = lCSVObject.GetRow(i);
            
            // Parsing logs for a row are prefixed with the type and row index, e.g. row 3 of a
            // table type ItemTable gives "ItemTable[3]".
            lRow.SetParsingLogPrefix(_OnParsingLogPrefix, i.ToString());
            
            // With no delegate set, the rows are parsed but nothing reads them.
            if (aCSVReaderDelegate != null) {
                aCSVReaderDelegate(lRow, i);
            }
        }
    }
    
    string _OnParsingLogPrefix(string pRowInfo) {
        return string.Format("{0}[{1}]", typeof(T), pRowInfo);
    }
}
