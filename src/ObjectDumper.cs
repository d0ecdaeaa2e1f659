/*
 * Dump and DumpXML each return an empty string whatever object they are given, and no shown member
 * touches the instance fields.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

public class ObjectDumper
{
    private int _level;
    private readonly int _indentSize;
    private readonly StringBuilder _stringBuilder;
    private readonly List<int> _hashListOfFoundElements;

    public static string DumpXML(object output)
    {
        string xml = string.Empty;
        return xml;

    }

    public static string Dump(object element)
    {
		
        string treeStr = string.Empty;

        return treeStr;
    }

}
