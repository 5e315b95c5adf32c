/*
 * Command-line tool that loads a full AI defect file and prints its part number, lot number and
 * defect count, then the flag and bin name of the row for the given image path, and finally writes
 * the rows out in the short form.
 */
using System;
using AIFileConvert;

namespace AIFileExample
{
    public class Program
    {
        static void Main(string[] args)
        {
            // Exactly three arguments are needed; any other count prints the usage line and exits
            // with code 1.
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: AIFileExample <AI file> <image path> <output file>");
                Environment.Exit(1);
            }
            try
            {
                AIFile ai = new AIFile();
                ai.LoadCSV(args[0], true);
                Console.WriteLine("Part_No: {0}", ai.m_TableHeader.Part_No);
                Console.WriteLine("Lot_No: {0}", ai.m_TableHeader.Lot_No);
                Console.WriteLine("Defects: {0}", ai.m_TableDataList.Count);
                Console.WriteLine("AI flag: {0}", ai.QueryAIFlag(args[1]));
                Console.WriteLine("AVI_Bin_Name: {0}", ai.QueryAIData(args[1]).AVI_Bin_Name);
                ai.SaveCSV_WithoutHeader(args[2]);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Environment.Exit(1);
            }
        }
    }
}
