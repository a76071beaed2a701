/*
 * Reads XmlElement attributes as an int, a float, a string or a Vector2 from two attributes,
 * parsing numbers with the invariant culture so "1.5" reads the same under any locale.
 */
using UnityEngine;
using System.Globalization;
using System.Xml;

public class XmlUtil
{
    public XmlUtil()
    {

    }

    public static int GetIntAttribute(XmlElement pXmlElement, string pAttribute)
    {
        // A missing attribute makes the indexer return null and .Value throw; HasAttribute checks
        // first.
        return int.Parse(pXmlElement.Attributes[pAttribute].Value, NumberFormatInfo.InvariantInfo);
    }

    public static float GetFloatAttribute(XmlElement pXmlElement, string pAttribute)
    {
        return float.Parse(pXmlElement.Attributes[pAttribute].Value, NumberFormatInfo.InvariantInfo);
    }

    public static string GetStringAttribute(XmlElement pXmlElement, string pAttribute)
    {
        return pXmlElement.Attributes[pAttribute].Value;
    }

    public static Vector2 GetVector2Attributes(XmlElement pXmlElement, string pAttributeX, string pAttributeY)
    {
        // X is read from the first name, Y from the second.
        return new Vector2(GetFloatAttribute(pXmlElement, pAttributeX), GetFloatAttribute(pXmlElement, pAttributeY));
    }

    public static bool HasAttribute(XmlElement pXmlElement, string pAttribute)
    {
        return pXmlElement.Attributes[pAttribute] != null;
    }
}
