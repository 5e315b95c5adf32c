/*
 * xUnit tests for AIFile that write CSV fixtures into a temporary directory and check loading,
 * saving, querying and resetting. Full holds a complete file: nine key,value header lines, a blank
 * line, the column title and three defect rows. With copies Full and swaps out one line, so each
 * rejection case breaks exactly one rule. The constructor creates the directory and Dispose
 * deletes it recursively.
 */
using System;
using System.IO;
using Xunit;

namespace AIFileConvert.Tests
{
    public class AIFileTests : IDisposable
    {
        const string Title = "Series_No,Step_No,Step_Code,DefectSeq,Side,Step_Pos_X,Step_Pos_Y,Step_Xvalue,Step_Yvalue,Unit_Xvalue,Unit_Yvalue,AVI_Bin_Code,AVI_Bin_Name,AVI_Image_Path,AI_Flag,AI_Date,AI_ModelVer,VRS_Data_Time,VRSmachine,VRS_Scrapped,VRS_Judge,VRS_Image_Path";
        const string Row1 = "1,2,SC,1,F,3,4,1.5000,2.2500,0.1000,0.2000,B01,Short,img/a.jpg,OK,2026/12/01 09:00:00,v1,2026/12/01 10:00:00,VRS1,0,J,vrs/a.jpg";
        /// <summary>
        /// Row2 leaves Step_Pos_X, Step_Pos_Y, AI_Date, VRS_Data_Time and VRS_Scrapped blank; the
        /// load test expects -1 for the blank integers and DateTime.MinValue for the blank dates.
        /// </summary>
        const string Row2 = "2,2,SC,2,B,,,1.0000,2.0000,3.0000,4.0000,B02,Open,img/b.jpg,NG,,v1,,VRS1,,J,vrs/b.jpg";
        /// <summary>
        /// Row3 leaves AI_Flag and every later field blank, which QueryAIFlag maps to -1.
        /// </summary>
        const string Row3 = "3,2,SC,3,F,5,6,0.0000,0.0000,0.0000,0.0000,B03,Dust,img/c.jpg,,,,,,,,";
        static readonly string[] Full =
        {
            "Part_No,P100", "Lot_No,L200", "Layer,L1", "OPID,OP7", "Batch,12", "Step,S3",
            "AVI_Start_Time,2026/12/01 08:30:00", "AVI_End_Time,", "AVImachine,AVI01",
            "", Title, Row1, Row2, Row3
        };

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own GUID-named
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public AIFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string Write(string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            // Every line, the last included, ends with Environment.NewLine; the round-trip save
            // test compares this text exactly with the saved output.
            File.WriteAllText(path, string.Join(Environment.NewLine, lines) + Environment.NewLine);
            return path;
        }

        static string[] With(int index, string line)
        {
            // Clone makes a new array, so replacing an element never changes the shared Full
            // fixture.
            string[] lines = (string[])Full.Clone();
            lines[index] = line;
            return lines;
        }

        AIFile Load(string path)
        {
            AIFile ai = new AIFile();
            // Passing true stores the path in m_strFilePath, which the parameterless SaveCSV
            // writes back to; with false that field stays null.
            ai.LoadCSV(path, true);
            return ai;
        }

        [Fact]
        public void LoadCSV_ReadsHeaderAndRows()
        {
            string path = Write("full.csv", Full);
            AIFile ai = Load(path);
            Assert.Equal(path, ai.m_strFilePath);
            Assert.Equal("P100", ai.m_TableHeader.Part_No);
            Assert.Equal("L200", ai.m_TableHeader.Lot_No);
            Assert.Equal("OP7", ai.m_TableHeader.OPID);
            Assert.Equal(12, ai.m_TableHeader.Batch);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), ai.m_TableHeader.AVI_Start_Time);
            Assert.Equal(DateTime.MinValue, ai.m_TableHeader.AVI_End_Time);
            Assert.Equal("AVI01", ai.m_TableHeader.AVImachine);
            Assert.Equal(3, ai.m_TableDataList.Count);

            TableData first = ai.m_TableDataList[0];
            Assert.Equal(3, first.Step_Pos_X);
            Assert.Equal(2.25, first.Step_Yvalue);
            Assert.Equal("img/a.jpg", first.AVI_Image_Path);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), first.VRS_Data_Time);
            Assert.Equal(0, first.VRS_Scrapped);
            Assert.Equal("vrs/a.jpg", first.VRS_Image_Path);

            TableData second = ai.m_TableDataList[1];
            Assert.Equal(-1, second.Step_Pos_X);
            Assert.Equal(-1, second.Step_Pos_Y);
            Assert.Equal(-1, second.VRS_Scrapped);
            Assert.Equal(DateTime.MinValue, second.AI_Date);

            AIFile notRecorded = new AIFile();
            notRecorded.LoadCSV(path, false);
            Assert.Null(notRecorded.m_strFilePath);
            Assert.Equal(3, notRecorded.m_TableDataList.Count);
        }

        [Fact]
        public void LoadCSV_RejectsBadFiles()
        {
            Assert.Equal("指定的CSV文件不存在", Assert.Throws<Exception>(() => Load(Path.Combine(dir, "none.csv"))).Message);
            // Index 0 gets the Lot_No line, so the header order fails; index 9 replaces the blank
            // separator; index 10 renames the first title column; index 12 drops Row2's last
            // field, leaving 21 of the 22 columns, and the message reports 21; a leading x makes
            // Row2's first field fail to convert.
            Assert.Equal("表頭檔案資料有誤：資料順序不符", Assert.Throws<Exception>(() => Load(Write("a.csv", With(0, Full[1])))).Message);
            Assert.Equal("表頭資訊後沒有空白行，後續資料可能有誤", Assert.Throws<Exception>(() => Load(Write("b.csv", With(9, "x")))).Message);
            Assert.Equal("資料Title行有誤，後續資料可能有誤", Assert.Throws<Exception>(() => Load(Write("c.csv", With(10, Title.Replace("Series_No", "No"))))).Message);
            Assert.Equal("資料欄位數量有誤：21", Assert.Throws<Exception>(() => Load(Write("d.csv", With(12, Row2.Substring(0, Row2.LastIndexOf(',')))))).Message);
            Assert.StartsWith("資料欄位轉換有誤：", Assert.Throws<Exception>(() => Load(Write("e.csv", With(12, "x" + Row2)))).Message);
        }

        [Fact]
        public void LoadCSV_WithoutHeader_ReadsShortFormAndChecksCount()
        {
            AIFile ai = new AIFile();
            // The short form starts with a DefectCount line instead of the header block and blank
            // line.
            ai.LoadCSV_WithoutHeader(Write("short.csv", "DefectCount,2", Title, Row1, Row2));
            Assert.Equal(2, ai.m_TableDataList.Count);
            Assert.Equal("img/b.jpg", ai.m_TableDataList[1].AVI_Image_Path);

            // This file is loaded first, yet only Row3 remains afterwards, so a short-form load
            // replaces the rows rather than adding to them.
            ai.LoadCSV(Write("full.csv", Full), false);
            ai.LoadCSV_WithoutHeader(Write("one.csv", "DefectCount,1", Title, Row3));
            Assert.Equal("img/c.jpg", Assert.Single(ai.m_TableDataList).AVI_Image_Path);

            // DefectCount says 3 but only two rows follow, so the load throws.
            string wrongCount = Write("wrong.csv", "DefectCount,3", Title, Row1, Row2);
            Assert.Equal("資料比數有誤，請檢查csv檔.", Assert.Throws<Exception>(() => new AIFile().LoadCSV_WithoutHeader(wrongCount)).Message);
        }

        [Fact]
        public void SaveCSV_ToPath_WritesWhatWasLoaded()
        {
            string input = Write("in.csv", Full);
            string output = Path.Combine(dir, "out.csv");
            Assert.True(Load(input).SaveCSV(output));
            Assert.Equal(File.ReadAllText(input), File.ReadAllText(output));
        }

        [Fact]
        public void SaveCSV_WritesBackOrRestoresOriginal()
        {
            string path = Write("full.csv", Full);
            AIFile ai = Load(path);
            // Saving in place writes the changed flag, so a reload gives 0 for img/a.jpg, and no
            // _bk file is left behind.
            ai.m_TableDataList[0].AI_Flag = "NG";
            Assert.True(ai.SaveCSV());
            Assert.Equal(0, Load(path).QueryAIFlag("img/a.jpg"));
            Assert.False(File.Exists(path + "_bk"));

            string before = File.ReadAllText(path);
            // A null row makes the save return false instead of throwing, and the file text stays
            // as it was.
            ai.m_TableDataList.Add(null);
            Assert.False(ai.SaveCSV());
            Assert.Equal(before, File.ReadAllText(path));
            Assert.False(File.Exists(path + "_bk"));
        }

        [Fact]
        public void SaveCSV_WithoutHeader_WritesShortForm()
        {
            string output = Path.Combine(dir, "short.csv");
            Assert.True(Load(Write("full.csv", Full)).SaveCSV_WithoutHeader(output));
            // Three loaded rows give DefectCount,3 as the first line.
            Assert.Equal("DefectCount,3", File.ReadAllLines(output)[0]);

            AIFile ai = new AIFile();
            ai.LoadCSV_WithoutHeader(output);
            Assert.Equal(3, ai.m_TableDataList.Count);
            // Reading the short file back keeps the decimals, the -1 for blank integers and the
            // last row's path.
            Assert.Equal(2.25, ai.m_TableDataList[0].Step_Yvalue);
            Assert.Equal(-1, ai.m_TableDataList[1].Step_Pos_X);
            Assert.Equal("img/c.jpg", ai.m_TableDataList[2].AVI_Image_Path);
        }

        [Fact]
        public void QueryAIFlag_MapsFlags()
        {
            AIFile ai = Load(Write("full.csv", Full));
            // OK maps to 1, NG to 0 and a blank flag to -1; an unknown path throws.
            Assert.Equal(1, ai.QueryAIFlag("img/a.jpg"));
            Assert.Equal(0, ai.QueryAIFlag("img/b.jpg"));
            Assert.Equal(-1, ai.QueryAIFlag("img/c.jpg"));
            Assert.Equal("AI公版檔案找不到對應缺陷資料!", Assert.Throws<Exception>(() => ai.QueryAIFlag("img/x.jpg")).Message);
        }

        [Fact]
        public void QueryAIData_FindsRow()
        {
            AIFile ai = Load(Write("full.csv", Full));
            // Assert.Same shows that the stored row object itself is returned, so edits to it
            // change the list.
            Assert.Same(ai.m_TableDataList[1], ai.QueryAIData("img/b.jpg"));
            Assert.Equal("AI公版檔案找不到對應缺陷資料!", Assert.Throws<Exception>(() => ai.QueryAIData("img/x.jpg")).Message);
        }

        [Fact]
        public void Reset_EmptiesAndAllowsAnotherLoad()
        {
            AIFile ai = Load(Write("full.csv", Full));
            ai.Reset();
            // After Reset the strings are empty rather than null and the list is empty but usable,
            // so a short-form load works straight afterwards.
            Assert.Equal("", ai.m_TableHeader.Part_No);
            Assert.Equal(0, ai.m_TableHeader.Batch);
            Assert.Empty(ai.m_TableDataList);
            Assert.Equal("", ai.m_strFilePath);

            ai.LoadCSV_WithoutHeader(Write("short.csv", "DefectCount,1", Title, Row2));
            Assert.Equal("img/b.jpg", Assert.Single(ai.m_TableDataList).AVI_Image_Path);
        }
    }
}
