using System;
using System.Collections.Generic;

/// <summary>
/// Id lists kept as comma-joined strings, e.g. [3,5,8] as "3,5,8".
/// </summary>
public class ListUtility
{
    public static string ToStr(List<int> list)
    {
        return string.Join(",", list);
    }

    /// <summary>
    /// Empty parts are skipped, so "" gives an empty list.
    /// </summary>
    public static List<int> ConvertStrToList(string str, char separator)
    {
        List<int> list = new List<int>();
        foreach (string part in str.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries))
        {
            list.Add(int.Parse(part.Trim()));
        }
        return list;
    }

    public static void removeByIndex(List<int> list, int index)
    {
        if (index >= 0 && index < list.Count)
        {
            list.RemoveAt(index);
        }
    }
}
