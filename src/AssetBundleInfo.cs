/*
 * Serializable plain data holder pairing a bundle key with its crc and hash strings.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[System.Serializable]
public class AssetBundleInfo
{
    public string key;
    public string crc;
    public string hash;
}
