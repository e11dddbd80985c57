/*
 * Loads a key=value text file into a string dictionary once, at construction, and then answers
 * lookups from it. The constructor calls setData, which reads the file line by line. A missing
 * file, or any exception while reading, is recorded in oError instead of being thrown, so callers
 * must check oError.hasData(). getValue turns the literal values "null", "true" and "false" into
 * null and booleans, and returns every other value as a string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

public class VLibConfig
{
    private Dictionary<string, string> hData = new Dictionary<string, string>();
    private Dictionary<string, string> setData(string sFileName)
    {
        if (File.Exists(sFileName))
        {
            StreamReader oStreamReader = new StreamReader(sFileName);
            string sStringLine;
            Match oMatch;
            string sStringLineKey;
            string sStringLineValue;
            while ((sStringLine = oStreamReader.ReadLine()) != null)
            {
                // The lazy key group stops at the first '=', so "a=b=c" gives key "a" and value
                // "b=c". Lines without '=' do not match and are skipped.
                oMatch = Regex.Match(sStringLine, @"^([^=]+?)=(.*)$", RegexOptions.IgnoreCase);
                if (oMatch.Success)
                {
                    sStringLineKey = oMatch.Groups[1].Value.Trim();
                    // A key that starts with '#' marks a comment line, and that line is ignored.
                    if (sStringLineKey.Substring(0, 1) != "#")
                    {
                        sStringLineValue = oMatch.Groups[2].Value.Trim();
                        // If a key appears more than once, the later line overwrites the earlier
                        // value.
                        hData[sStringLineKey] = sStringLineValue;
                    }
                }
            }
            oStreamReader.Close();
        }
        else
        {
            oError.setData("not_found", "Файл конфигурации '" + sFileName + "' не найден");
        }
        return hData;
    }
    public VLibError oError = new VLibError();
    public VLibConfig(string sFileName)
    {
        try
        {
            hData = setData(sFileName);
        }
        catch (Exception e)
        {
            oError.setData("unknown", e.Message);
        }
    }
    public bool ContainsKey(string sKey)
    {
        return hData.ContainsKey(sKey);
    }
    public Object getValue(string sKey)
    {
        if (hData.ContainsKey(sKey))
        {
            // The match is case-sensitive, so "True" or "NULL" come back as plain strings.
            switch (hData[sKey])
            {
                case "null":
                    return null;
                case "true":
                case "false":
                    return Boolean.Parse(hData[sKey]);
                default:
                    return hData[sKey];
            }
        }
        return null;
    }
}
