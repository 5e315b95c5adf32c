/*
 * Reads and writes a comma-separated defect table made of a header block of nine "name,value"
 * lines, a blank line, a 22-column title row, and one 22-field row per defect. A second format
 * replaces the header block with a single "DefectCount,n" line. TableHeader and TableData hold the
 * parsed values, and their Reset methods set empty strings, -1 and DateTime.MinValue, which the
 * save methods write back as empty fields. AIFile owns one header and an ordered row list: the
 * LoadCSV methods fill them, the SaveCSV methods write them, and QueryAIFlag and QueryAIData find
 * a row by its AVI image path. The parameterless SaveCSV writes to the path that LoadCSV recorded
 * and keeps a "_bk" copy of the old file to restore if the write throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

namespace AIFileConvert
{
    /// <summary>
    /// 記錄AI表頭資料
    /// </summary>
    public class TableHeader
    {
        public string Part_No;
        public string Lot_No;
        public string Layer;
        public string OPID;
        public int Batch;
        public string Step;
        public DateTime AVI_Start_Time;
        public DateTime AVI_End_Time;
        public string AVImachine;

        /// <summary>
        /// Calls Reset so a new header starts with empty strings, Batch 0 and both times at
        /// DateTime.MinValue.
        /// </summary>
        public TableHeader()
        {
            Reset();
        }

        public void Reset()
        {
            Part_No = "";
            Lot_No = "";
            Layer = "";
            OPID = "";
            Batch = 0;
            Step = "";
            // DateTime.MinValue marks a missing time: SaveCSV writes it as an empty field and
            // LoadCSV reads an empty field back as MinValue, so a missing time survives a save and
            // reload.
            AVI_Start_Time = DateTime.MinValue;
            AVI_End_Time = DateTime.MinValue;
            AVImachine = "";
        }
    }

    /// <summary>
    /// 記錄AI Data Value
    /// </summary>
    public class TableData
    {
        public int Series_No;
        public int Step_No;
        public string Step_Code;
        public int DefectSeq;
        public string Side;
        public int Step_Pos_X;
        public int Step_Pos_Y;
        public double Step_Xvalue;
        public double Step_Yvalue;
        public double Unit_Xvalue;
        public double Unit_Yvalue;
        public string AVI_Bin_Code;
        public string AVI_Bin_Name;
        public string AVI_Image_Path;
        public string AI_Flag;
        public DateTime AI_Date;
        public string AI_ModelVer;
        public DateTime VRS_Data_Time;
        public string VRSmachine;
        public int VRS_Scrapped;
        public string VRS_Judge;
        public string VRS_Image_Path;
        /// <summary>
        /// Calls Reset, so a new row starts with the same "no value" markers that GetTableData uses
        /// for empty fields.
        /// </summary>
        public TableData() 
        {
            Reset();
        }

        public void Reset()
        {
            // -1 marks an empty field only for Step_Pos_X, Step_Pos_Y and VRS_Scrapped: the
            // writers turn -1 into "" and GetTableData turns "" into -1. Series_No, Step_No and
            // DefectSeq are always written as numbers, so -1 would appear literally.
            Series_No = -1;
            Step_No = -1;
            Step_Code = "";
            DefectSeq = -1;
            Side = "";
            Step_Pos_X = -1;
            Step_Pos_Y = -1;
            Step_Xvalue = 0.0;
            Step_Yvalue = 0.0;
            Unit_Xvalue = 0.0;
            Unit_Yvalue = 0.0;
            AVI_Bin_Code = "";
            AVI_Bin_Name = "";
            AVI_Image_Path = "";
            AI_Flag = "";
            AI_Date = DateTime.MinValue;
            AI_ModelVer = "";
            VRS_Data_Time = DateTime.MinValue;
            VRSmachine = "";
            VRS_Scrapped = -1;
            VRS_Judge = "";
            VRS_Image_Path = "";
        }
    }
    public class AIFile
    {
        /// <summary>
        /// Target of the parameterless SaveCSV. LoadCSV sets it only when bRecordFilePath is true,
        /// and Reset sets it to "". The constructor leaves it null, so SaveCSV then fails inside
        /// its try block and returns false.
        /// </summary>
        public string m_strFilePath;
        public TableHeader m_TableHeader;
        /// <summary>
        /// Rows in file order. Both writers emit them in this order, and both queries return the
        /// first row that matches.
        /// </summary>
        public List<TableData> m_TableDataList;
        /// <summary>
        /// Cleared together with the row list by Reset and by both loaders.
        /// </summary>
        public Dictionary<long, TableData> m_dic;
        public AIFile() 
        {
            m_TableHeader = new TableHeader();
            m_TableDataList = new List<TableData>();
            m_dic = new Dictionary<long,TableData>();
        }

        public void Reset()
        {
            m_strFilePath = "";
            m_TableHeader.Reset();
            m_TableDataList.Clear();
            m_dic.Clear();
        }

        /// <summary>
        /// Splits one header line on commas and requires exactly two parts, so a header value
        /// cannot contain a comma. The name must equal strHeader exactly (ordinal, case-sensitive),
        /// which fixes the order of the header lines. Example: "Lot_No,L123" with strHeader
        /// "Lot_No" returns "L123", and "Layer,L1" at that position throws the order error. A null
        /// line from end of file throws NullReferenceException at Split.
        /// </summary>
        private string GetHeaderData(string strHeader,string strData) 
        {
            string[] str;
            str = strData.Split(',');
            if (str.Length != 2)
            {
                throw new Exception("表頭檔案資料有誤：逗號超過一個以上");
            }
            else 
            {
                if (!strHeader.Equals(str[0]))
                {
                    throw new Exception("表頭檔案資料有誤：資料順序不符");
                }
            }
            return str[1];
        }
        /// <summary>
        /// Tries the exact format "yyyy/MM/dd HH:mm:ss" first, then falls back to
        /// Convert.ToDateTime with the current culture. If both fail it returns DateTime.MinValue
        /// instead of throwing.
        /// </summary>
        private DateTime GetDateTime(string DateTimeStr) 
        {
            bool bReturn=true;
            DateTime retS = DateTime.MinValue;
            try
            {
                retS = DateTime.ParseExact(DateTimeStr, "yyyy/MM/dd HH:mm:ss", CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                bReturn=false; 
            }
            if (!bReturn)
            {
                try
                {
                    retS = Convert.ToDateTime(DateTimeStr);
                    bReturn = true;
                }
                catch (Exception)
                {
                    bReturn = false; 
                }
            }
            if (bReturn)
                return retS;
            else
                return DateTime.MinValue;
        }
        /// <summary>
        /// Maps the 22 comma-separated fields by position onto a new TableData. An empty field in
        /// columns 5, 6 and 19 becomes -1, and an empty field in columns 15 and 17 becomes
        /// MinValue. Example: a row whose sixth and seventh fields are empty gets Step_Pos_X =
        /// Step_Pos_Y = -1. Any conversion failure is rethrown as a plain Exception that carries
        /// only the inner message.
        /// </summary>
        private TableData GetTableData(string strData) 
        {
            string[] strlst;
            TableData tData;
            strlst = strData.Split(',');
            if (strlst.Length != 22)
            {
                throw new Exception(string.Format("資料欄位數量有誤：{0}",strlst.Length));
            }
            tData = new TableData();
            try 
            {
                tData.Series_No = Convert.ToInt32(strlst[0]);
                tData.Step_No = Convert.ToInt32(strlst[1]);
                tData.Step_Code = strlst[2];
                tData.DefectSeq = Convert.ToInt32(strlst[3]);
                tData.Side = strlst[4];
                tData.Step_Pos_X = strlst[5].Equals("") ? -1 : Convert.ToInt32(strlst[5]);
                tData.Step_Pos_Y = strlst[6].Equals("") ? -1 : Convert.ToInt32(strlst[6]);
                tData.Step_Xvalue = Convert.ToDouble(strlst[7]);
                tData.Step_Yvalue = Convert.ToDouble(strlst[8]);
                tData.Unit_Xvalue = Convert.ToDouble(strlst[9]);
                tData.Unit_Yvalue = Convert.ToDouble(strlst[10]);
                tData.AVI_Bin_Code = strlst[11];
                tData.AVI_Bin_Name = strlst[12];
                tData.AVI_Image_Path = strlst[13];
                tData.AI_Flag = strlst[14];
                // With CurrentCulture, the "/" in the format means the culture's date separator,
                // so a file written under one culture may not parse under another.
                tData.AI_Date = strlst[15].Equals("") ? DateTime.MinValue : DateTime.ParseExact(strlst[15], "yyyy/MM/dd HH:mm:ss", CultureInfo.CurrentCulture);
                tData.AI_ModelVer = strlst[16];
                tData.VRS_Data_Time = strlst[17].Equals("") ? DateTime.MinValue : DateTime.ParseExact(strlst[17], "yyyy/MM/dd HH:mm:ss", CultureInfo.CurrentCulture);
                tData.VRSmachine = strlst[18];
                tData.VRS_Scrapped = strlst[19].Equals("") ? -1 : Convert.ToInt32(strlst[19]);
                tData.VRS_Judge = strlst[20];
                tData.VRS_Image_Path = strlst[21];
            } 
            catch (Exception ex) 
            {
                throw new Exception(string.Format("資料欄位轉換有誤：{0}",ex.Message));
            }
            return tData;
        }
        /// <summary>
        /// Checks only the field count (22) and the first and last column names. The 20 middle
        /// names are not compared, so a reordered middle column passes.
        /// </summary>
        private bool CheckTableTitle(string strData) 
        {
            string[] strlst;
            strlst = strData.Split(',');
            if (strlst.Length != 22)
            {
                return false;
            }
            if (!strlst[0].Equals("Series_No"))
            {
                return false;
            }
            if (!strlst[21].Equals("VRS_Image_Path"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 讀取CSV，包括表頭與資料內容
        /// </summary>
        /// <param name="file_path"></param>
        /// <returns></returns>
        public bool LoadCSV(string file_path,bool bRecordFilePath) 
        {
            string strLine = "";
            TableData aoiData;

            if (bRecordFilePath) 
            {
                m_strFilePath = file_path;
            }

            if (file_path == null)
            {
                throw new Exception("請指定要載入的CSV文件名");
            }
            if (!File.Exists(file_path))
            {
                throw new Exception("指定的CSV文件不存在");
            }

            StreamReader sr = new StreamReader(file_path, Encoding.Default);

            /*** 先讀取表頭檔案 ***/
            strLine = sr.ReadLine();
            m_TableHeader.Part_No = GetHeaderData("Part_No", strLine);
            strLine = sr.ReadLine();
            m_TableHeader.Lot_No = GetHeaderData("Lot_No", strLine);
            strLine = sr.ReadLine();
            m_TableHeader.Layer = GetHeaderData("Layer", strLine);
            strLine = sr.ReadLine();
            m_TableHeader.OPID = GetHeaderData("OPID", strLine);
            strLine = sr.ReadLine();
            // Convert.ToInt32 throws on an empty or non-numeric Batch value, so unlike the time
            // fields, Batch has no empty-value marker.
            m_TableHeader.Batch = Convert.ToInt32(GetHeaderData("Batch", strLine));
            strLine = sr.ReadLine();
            m_TableHeader.Step = GetHeaderData("Step", strLine);
            strLine = sr.ReadLine();
            strLine = GetHeaderData("AVI_Start_Time", strLine);
            // An empty value means no time. Any other value must match the format exactly, or
            // ParseExact throws FormatException.
            m_TableHeader.AVI_Start_Time = (strLine.Equals("")) ? DateTime.MinValue : DateTime.ParseExact(strLine, "yyyy/MM/dd HH:mm:ss", CultureInfo.CurrentCulture);
            strLine = sr.ReadLine();
            strLine = GetHeaderData("AVI_End_Time", strLine);
            m_TableHeader.AVI_End_Time = (strLine.Equals("")) ? DateTime.MinValue : DateTime.ParseExact(strLine, "yyyy/MM/dd HH:mm:ss", CultureInfo.CurrentCulture);
            strLine = sr.ReadLine();
            m_TableHeader.AVImachine = GetHeaderData("AVImachine", strLine);

            strLine = sr.ReadLine();
            // If the file ends after the header, ReadLine returns null and this Equals call throws
            // NullReferenceException instead of the blank-line error.
            if (!strLine.Equals("")) 
            {
                throw new Exception("表頭資訊後沒有空白行，後續資料可能有誤");
            }
            strLine = sr.ReadLine();
            if (!CheckTableTitle(strLine)) 
            {
                throw new Exception("資料Title行有誤，後續資料可能有誤");
            }

            /*** 讀取內容檔案 ***/
            m_TableDataList.Clear();
            m_dic.Clear();
            try
            {
                // Stops only when ReadLine returns null, so every line up to end of file must be a
                // full row. An empty line gives one field ("".Split gives [""]) and throws the
                // count error with 1.
                while (true)
                {
                    strLine = sr.ReadLine();
                    if (strLine == null) break;
                    aoiData = GetTableData(strLine);
                    m_TableDataList.Add(aoiData);
                }
            }
            catch (Exception ex) 
            {
                // Rethrows with only the message, and the finally block closes the reader. Rows
                // parsed before the bad line stay in m_TableDataList.
                throw new Exception(ex.Message);
            }
            finally 
            {
                sr.Close();
            }

            return true;
        }

        /// <summary>
        /// Loads the headerless format: a "DefectCount,n" line, the title row, then the rows.
        /// m_TableHeader and m_strFilePath are left unchanged. The count is compared only after
        /// every row has been read. Example: "DefectCount,3" followed by two rows leaves two rows
        /// in the list and then throws the count error.
        /// </summary>
        public bool LoadCSV_WithoutHeader(string file_path) 
        {
            string strLine = "";
            TableData aoiData;

            if (file_path == null)
            {
                throw new Exception("請指定要載入的CSV文件名");
            }
            if (!File.Exists(file_path))
            {
                throw new Exception("指定的CSV文件不存在");
            }

            StreamReader sr = new StreamReader(file_path, Encoding.Default);

            /*** 讀取DefectCount ***/
            strLine = sr.ReadLine();
            int iCount = Convert.ToInt32(GetHeaderData("DefectCount", strLine));

            strLine = sr.ReadLine();
            if (!CheckTableTitle(strLine))
            {
                throw new Exception("資料Title行有誤，後續資料可能有誤");
            }

            m_TableDataList.Clear();
            m_dic.Clear();
            int iReadCount = 0;
            while (true)
            {
                strLine = sr.ReadLine();
                if (strLine == null) break;
                aoiData = GetTableData(strLine);
                m_TableDataList.Add(aoiData);
                iReadCount++;
            }

            sr.Close();

            if (iReadCount != iCount)
            {
                throw new Exception("資料比數有誤，請檢查csv檔.");
            }
            return true;
        }

        /// <summary>
        /// Overwrites m_strFilePath. If the file exists it is first copied to path + "_bk".
        /// File.Copy is called without overwrite and outside the try block, so an existing "_bk"
        /// file makes this method throw before anything is written.
        /// </summary>
        public bool SaveCSV()
        {
           
            bool bReturn=false;
            bool bbackup=false;
            string backupfile = "";

            // 檢查save前之檔案是否存在
            if (File.Exists(m_strFilePath))
            {
                backupfile = m_strFilePath + "_bk";
                File.Copy(m_strFilePath, backupfile);
                bbackup = true;
            }
            try
            {
                bReturn = SaveCSV(m_strFilePath);
            }
            catch (Exception)
            {
                // Write failed: the partly written target is deleted, and the backup, if one was
                // made, is copied back and then removed. With no earlier file the target is just
                // deleted.
                if (File.Exists(m_strFilePath))
                {
                    File.Delete(m_strFilePath);
                }

                if (bbackup)
                {
                    File.Copy(backupfile, m_strFilePath);
                    File.Delete(backupfile);
                }
                
                bReturn = false;
            }

            // save失敗，直接回傳
            if (!bReturn)
            {
                return bReturn;
            }

            // save成功，刪除前期備份檔案
            if (bbackup)
            {
                // Write succeeded, so the backup is no longer needed.
                if (File.Exists(backupfile))
                {
                    File.Delete(backupfile);
                }
            }            
            
            return bReturn;
        }

        /// <summary>
        /// Creates or truncates file_path and writes the header block, blank line, title and rows
        /// in exactly the layout LoadCSV reads. It returns true whenever no exception escapes.
        /// Fields are not quoted, so a comma inside any string value changes the field count and
        /// makes the file fail to reload.
        /// </summary>
        public bool SaveCSV(string file_path)
        {
            FileStream fs = new FileStream(file_path, FileMode.Create, FileAccess.Write);
            StreamWriter wr = new StreamWriter(fs, Encoding.Default);
            string strLine = "";

            /*** 先寫入表頭檔案 ***/
            strLine = string.Format("Part_No,{0}", m_TableHeader.Part_No);
            wr.WriteLine(strLine);
            strLine = string.Format("Lot_No,{0}", m_TableHeader.Lot_No);
            wr.WriteLine(strLine);
            strLine = string.Format("Layer,{0}", m_TableHeader.Layer);
            wr.WriteLine(strLine);
            strLine = string.Format("OPID,{0}", m_TableHeader.OPID);
            wr.WriteLine(strLine);
            // Batch is always written as a number, so 0 is written as "0", not as an empty field.
            strLine = string.Format("Batch,{0}", m_TableHeader.Batch);
            wr.WriteLine(strLine);
            strLine = string.Format("Step,{0}", m_TableHeader.Step);
            wr.WriteLine(strLine);
            strLine = string.Format("AVI_Start_Time,{0}", (m_TableHeader.AVI_Start_Time == DateTime.MinValue) ? "" : m_TableHeader.AVI_Start_Time.ToString("yyyy/MM/dd HH:mm:ss"));
            wr.WriteLine(strLine);
            strLine = string.Format("AVI_End_Time,{0}", (m_TableHeader.AVI_End_Time == DateTime.MinValue) ? "" : m_TableHeader.AVI_End_Time.ToString("yyyy/MM/dd HH:mm:ss"));
            wr.WriteLine(strLine);
            strLine = string.Format("AVImachine,{0}", m_TableHeader.AVImachine);
            wr.WriteLine(strLine);

            strLine = "";
            wr.WriteLine(strLine);
            // This title must keep 22 names, starting with "Series_No" and ending with
            // "VRS_Image_Path", or CheckTableTitle rejects the file on reload.
            strLine = "Series_No,Step_No,Step_Code,DefectSeq,Side,Step_Pos_X,Step_Pos_Y,Step_Xvalue,Step_Yvalue,Unit_Xvalue,Unit_Yvalue,AVI_Bin_Code,AVI_Bin_Name,AVI_Image_Path,AI_Flag,AI_Date,AI_ModelVer,VRS_Data_Time,VRSmachine,VRS_Scrapped,VRS_Judge,VRS_Image_Path";
            wr.WriteLine(strLine);

            foreach (TableData tData in m_TableDataList)
            {
                strLine = "";
                strLine = strLine + tData.Series_No;
                strLine = strLine + ",";
                strLine = strLine + tData.Step_No;
                strLine = strLine + ",";
                strLine = strLine + tData.Step_Code;
                strLine = strLine + ",";
                strLine = strLine + tData.DefectSeq;
                strLine = strLine + ",";
                strLine = strLine + tData.Side;
                strLine = strLine + ",";
                // Writes -1 as an empty field, which GetTableData reads back as -1.
                strLine = strLine + ((tData.Step_Pos_X == -1) ? "" : tData.Step_Pos_X.ToString());
                strLine = strLine + ",";
                strLine = strLine + ((tData.Step_Pos_Y == -1) ? "" : tData.Step_Pos_Y.ToString());
                strLine = strLine + ",";
                // "f4" rounds to four decimals using the current culture's decimal separator; for
                // example, 1.23456 is written as "1.2346". The value read back is therefore
                // rounded, not the exact double.
                strLine = strLine + tData.Step_Xvalue.ToString("f4");
                strLine = strLine + ",";
                strLine = strLine + tData.Step_Yvalue.ToString("f4");
                strLine = strLine + ",";
                strLine = strLine + tData.Unit_Xvalue.ToString("f4");
                strLine = strLine + ",";
                strLine = strLine + tData.Unit_Yvalue.ToString("f4");
                strLine = strLine + ",";
                strLine = strLine + tData.AVI_Bin_Code;
                strLine = strLine + ",";
                strLine = strLine + tData.AVI_Bin_Name;
                strLine = strLine + ",";
                strLine = strLine + tData.AVI_Image_Path;
                strLine = strLine + ",";
                strLine = strLine + tData.AI_Flag;
                strLine = strLine + ",";
                strLine = strLine + ((tData.AI_Date == DateTime.MinValue) ? "" : tData.AI_Date.ToString("yyyy/MM/dd HH:mm:ss"));
                strLine = strLine + ",";
                strLine = strLine + tData.AI_ModelVer;
                strLine = strLine + ",";
                strLine = strLine + ((tData.VRS_Data_Time == DateTime.MinValue) ? "" : tData.VRS_Data_Time.ToString("yyyy/MM/dd HH:mm:ss"));
                strLine = strLine + ",";
                strLine = strLine + tData.VRSmachine;
                strLine = strLine + ",";
                strLine = strLine + ((tData.VRS_Scrapped == -1) ? "" : tData.VRS_Scrapped.ToString());
                strLine = strLine + ",";
                strLine = strLine + tData.VRS_Judge;
                strLine = strLine + ",";
                strLine = strLine + tData.VRS_Image_Path;
                wr.WriteLine(strLine);
            }

            wr.Close();
            fs.Close();
            return true;
        }

        /// <summary>
        /// Writes the headerless format read by LoadCSV_WithoutHeader. DefectCount is taken from
        /// the list size, so the count check passes on reload as long as every row keeps 22 fields.
        /// </summary>
        public bool SaveCSV_WithoutHeader(string file_path)
        {
            FileStream fs = new FileStream(file_path, FileMode.Create, FileAccess.Write);
            StreamWriter wr = new StreamWriter(fs, Encoding.Default);
            string strLine = "";

            /*** 先寫入DefectCount ***/
            strLine = string.Format("DefectCount,{0}", m_TableDataList.Count);
            wr.WriteLine(strLine);
            strLine = "Series_No,Step_No,Step_Code,DefectSeq,Side,Step_Pos_X,Step_Pos_Y,Step_Xvalue,Step_Yvalue,Unit_Xvalue,Unit_Yvalue,AVI_Bin_Code,AVI_Bin_Name,AVI_Image_Path,AI_Flag,AI_Date,AI_ModelVer,VRS_Data_Time,VRSmachine,VRS_Scrapped,VRS_Judge,VRS_Image_Path";
            wr.WriteLine(strLine);

            foreach (TableData tData in m_TableDataList)
            {
                strLine = "";
                strLine = strLine + tData.Series_No;
                strLine = strLine + ",";
                strLine = strLine + tData.Step_No;
                strLine = strLine + ",";
                strLine = strLine + tData.Step_Code;
                strLine = strLine + ",";
                strLine = strLine + tData.DefectSeq;
                strLine = strLine + ",";
                strLine = strLine + tData.Side;
                strLine = strLine + ",";
                strLine = strLine + ((tData.Step_Pos_X == -1) ? "" : tData.Step_Pos_X.ToString());
                strLine = strLine + ",";
                strLine = strLine + ((tData.Step_Pos_Y == -1) ? "" : tData.Step_Pos_Y.ToString());
                strLine = strLine + ",";
                // Unlike SaveCSV, the doubles use default ToString with no "f4", so they are
                // written at full precision rather than rounded to four decimals.
                strLine = strLine + tData.Step_Xvalue;
                strLine = strLine + ",";
                strLine = strLine + tData.Step_Yvalue;
                strLine = strLine + ",";
                strLine = strLine + tData.Unit_Xvalue;
                strLine = strLine + ",";
                strLine = strLine + tData.Unit_Yvalue;
                strLine = strLine + ",";
                strLine = strLine + tData.AVI_Bin_Code;
                strLine = strLine + ",";
                strLine = strLine + tData.AVI_Bin_Name;
                strLine = strLine + ",";
                strLine = strLine + tData.AVI_Image_Path;
                strLine = strLine + ",";
                strLine = strLine + tData.AI_Flag;
                strLine = strLine + ",";
                // Same "yyyy/MM/dd HH:mm:ss" layout that GetTableData parses, with MinValue
                // written as an empty field.
                strLine = strLine + ((tData.AI_Date == DateTime.MinValue) ? "" : tData.AI_Date.ToString("yyyy/MM/dd HH:mm:ss"));
                strLine = strLine + ",";
                strLine = strLine + tData.AI_ModelVer;
                strLine = strLine + ",";
                strLine = strLine + ((tData.VRS_Data_Time == DateTime.MinValue) ? "" : tData.VRS_Data_Time.ToString("yyyy/MM/dd HH:mm:ss"));
                strLine = strLine + ",";
                strLine = strLine + tData.VRSmachine;
                strLine = strLine + ",";
                strLine = strLine + ((tData.VRS_Scrapped == -1) ? "" : tData.VRS_Scrapped.ToString());
                strLine = strLine + ",";
                strLine = strLine + tData.VRS_Judge;
                strLine = strLine + ",";
                strLine = strLine + tData.VRS_Image_Path;
                wr.WriteLine(strLine);
            }
            wr.Close();
            fs.Close();
            return true;
        }
        /// <summary>
        /// Maps the AI_Flag of the first row whose AVI_Image_Path equals img_path (ordinal,
        /// case-sensitive): "OK" gives 1, "NG" gives 0, and any other value, including empty, gives
        /// -1. Later rows with the same path are never reached. No match throws instead of
        /// returning a value.
        /// </summary>
        public int QueryAIFlag(string img_path) 
        {
            foreach (TableData tData in m_TableDataList)
            {
                if (tData.AVI_Image_Path.Equals(img_path))
                {
                    if (tData.AI_Flag.Equals("OK")) 
                    {
                        return 1;
                    }
                    else if (tData.AI_Flag.Equals("NG")) 
                    {
                        return 0;
                    }
                    else 
                    {
                        return -1;
                    }
                }
            }
            throw new Exception("AI公版檔案找不到對應缺陷資料!");
        }
        /// <summary>
        /// Returns the first row with an equal AVI_Image_Path, or throws if none matches. The
        /// result is the stored object itself, so changing its fields changes what a later save
        /// writes.
        /// </summary>
        public TableData QueryAIData(string img_path) 
        {
            int idCount = m_TableDataList.Count;
            TableData tData;
            for (int idx = 0; idx < idCount; idx++) 
            {
                tData = m_TableDataList[idx];
                if (tData.AVI_Image_Path.Equals(img_path))
                {
                    return tData;
                }
            }
            throw new Exception("AI公版檔案找不到對應缺陷資料!");
        }
    }
}
