/*
 * Splits CSV text into a list of string arrays, one per non-empty line, treating the separator as
 * a regular expression and trimming surrounding double quotes from each field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class QuickAndDirtyCsvParser : List<string[]>
{
    protected string csv = String.Empty;
    protected string separator = ",";

    public QuickAndDirtyCsvParser(string csv, string separator = "\",\"")
    {
        this.csv = csv;
        this.separator = separator;

        // Lines are split on the platform's Environment.NewLine string, and empty lines are
        // dropped.
        foreach (string line in Regex.Split(csv, Environment.NewLine).ToList().Where(s => !string.IsNullOrEmpty(s)))
        {
            string[] lineArray = Regex.Split(line, separator);
            for (int i = 0; i < lineArray.Length; i++)
            {
                lineArray[i] = lineArray[i].Trim('"');
            }
            Add(lineArray);
        }
    }
}
