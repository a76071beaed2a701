/*
 * Its constructor, Open and Close all have empty bodies and do nothing.
 */
using UnityEngine;

public class TextFileLoader
{
    public TextFileLoader()
    {

    }

    public void Open(string pFilePath)
    {

    }

    public void Close()
    {

    }
}
