/*
 * A hidden WinForms form that, when started with a command-line argument, runs one batch job
 * against a SQL Server database over OLE DB and then closes. A .TXT settings argument exports:
 * package rows become per-user outbox JFL data files, key:"value" lookup .txt files and per-form
 * .JSN field definitions. A .JFL argument imports: an edited JFL in the inbox is compared with its
 * counterpart in the sent folder, each changed field is inserted into mgisDeviceDataReturns, and
 * referenced photos are moved. Every folder path comes from GetMyDaldarixFolder, which reads the
 * static _sCompany that InitaliseSettings fills, so later paths change once settings are loaded.
 * The one shared _cn connection is opened by OpenDB and used by every query.
 */
using pelrito;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The one connection opened by OpenDB and used by every query method; readers are opened
        /// on it while another reader is still open, for example inside the package loop of
        /// RetreivePackageRecord.
        /// </summary>
        OleDbConnection _cn;
        OleDbCommand cmd;
        OleDbDataReader dr;
        bool _bRunOnce = false;
        string _sDBname = "";
        string _sUser = "";
        string _sPassword = "";
        string _sServer = "";
        /// <summary>
        /// Static because the static GetMyDaldarixFolder appends it to the base folder. It is empty
        /// until InitaliseSettings reads Company, so folder paths computed before that point lack
        /// the company part.
        /// </summary>
        static string _sCompany = "";
        /// <summary>
        /// Set once in timer1_Tick so AddLog can write before any settings exist, then recomputed
        /// in InitaliseSettings.
        /// </summary>
        string _sLogFilePath = "";
        string _sUserPath = "";
        /// <summary>
        /// Holds the .TXT argument path. BuildJFL writes it into each JFL header as DBSettings, and
        /// ProcessJFL later reads that field back to choose which settings file to load for an
        /// import.
        /// </summary>
        string _settingsFile = "";

        public Form1()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Only starts the one-second timer and makes the form invisible; the real work waits for
        /// the first tick, which runs once the message loop is running.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            timer1.Enabled = true;

            Visible = false;
            ShowInTaskbar = false;
            Opacity = 0;
        }

        /// <summary>
        /// Loads connection and company settings from a file in the Daldarix folder, with an empty
        /// name falling back to Settings.txt. The name is appended directly to the folder string
        /// with no separator, so the trailing separator of GetMyDaldarixFolder decides the final
        /// path. On the first call _sCompany is still empty, so the file is looked up under the
        /// company-less folder even though it supplies the company.
        /// </summary>
        private void InitaliseSettings(string file)
        {
            string sfile;
            if (file == "")
            {
                file = "Settings.txt";

                sfile = GetMyDaldarixFolder() + file;
            }
            else
            {
                sfile = GetMyDaldarixFolder() + file;
            }

            AddLog("Reading DB:" + file);
            // Recomputed here from the resolved name, so both branches above end with the same
            // path.
            sfile = GetMyDaldarixFolder() + file;
            AddLog("Reading Path:" + sfile);

            // Computed before Company is read below, so on the first call the logs stay under the
            // company-less folder.
            _sLogFilePath = GetMyDaldarixFolder() + "\\Logs";

            // Each value is read with ExtractJSONfield semantics through the library, so a missing
            // key presumably yields an empty string; an empty User makes OpenDB use integrated
            // security.
            _sUser = pelritoUtils.GetSetting("User", sfile);      
            _sDBname = pelritoUtils.GetSetting("DBName", sfile);
            _sPassword = pelritoUtils.GetSetting("Password", sfile);
            _sServer = pelritoUtils.GetSetting("Server", sfile);
            _sCompany = pelritoUtils.GetSetting("Company", sfile);

            // Runs after Company is read, so the folders are created under the company-specific
            // Daldarix folder used by the export and import code.
            CreateFolderStructures();

        }

        /// <summary>
        /// Creates the Forms, DesktopData inbox, sent and outbox folders and the log folder.
        /// Directory.CreateDirectory does nothing when a folder already exists, so this runs on
        /// every settings load. Windows paths are case-insensitive, so the lowercase inbox and sent
        /// created here are the same folders as the Inbox and Sent used by the getter methods.
        /// </summary>
        private void CreateFolderStructures()
        {
            System.IO.Directory.CreateDirectory(GetMyDaldarixFolder() + "\\Forms");
            System.IO.Directory.CreateDirectory(GetMyDaldarixDesktopDataFolder() + "\\inbox");
            System.IO.Directory.CreateDirectory(GetMyDaldarixDesktopDataFolder() + "\\sent");
            System.IO.Directory.CreateDirectory(GetMyDaldarixDesktopDataFolder() + "\\outbox");
            System.IO.Directory.CreateDirectory(_sLogFilePath);
        }

        /// <summary>
        /// Import entry point for one edited JFL. The DBSettings header field names the settings
        /// file that the export wrote, so the same database is used. With no DBSettings the method
        /// logs and returns before any connection is opened. Otherwise the order is fixed:
        /// settings, connection, field changes, photo moves, then closing the connection and the
        /// form.
        /// </summary>
        private void ProcessJFL(string sJFL)
        {

            string sJSON;
            sJSON = File.ReadAllText(sJFL);

            string sSetting;

            // ExtractJSONfield scans the whole file text and returns the first match, which is the
            // header line written first by BuildJFL.
            sSetting = pelritoUtils.ExtractJSONfield("DBSettings", sJSON);
            if (sSetting == "")
            {
                AddLog("No DBSettings specified");
                return;
            }

            InitaliseSettings(sSetting);

            if (sSetting != "")
            {
                OpenDB();
                ProcessSingleFile(sJFL);
                // The photo folder is looked up with the same open connection, so this has to run
                // before _cn is closed.
                ProccessPhotosInSingleJFL(sJFL, GetGarmelioPhotoFolder(sJFL));
                _cn.Close();
                Close();
            }

        }

        /// <summary>
        /// Finds the device folder and target user for the package named in the JFL header. The
        /// Name field has the form class~packageGuid, built in RetreivePackageRecord, so element 1
        /// is the package guid. The result is "user/folder"; with several rows the last one wins,
        /// and with no row the result is just "/".
        /// </summary>
        private string GetGarmelioPhotoFolder(string sJFL)
        {
            string sJSON;
            sJSON = File.ReadAllText(sJFL);
            string[] sIdField = pelritoUtils.ExtractJSONfield("Name", sJSON).Split('~');
            string sFolder="";
            string sUsername="";
            string sSQL = "SELECT DPRDeviceLocalFolder,DPRTargetUserName FROM [mgisDevicePackageDefns] WHERE DPRItemAutoGuid = ?";
            OleDbCommand cmd = new OleDbCommand(sSQL, _cn);
            cmd.Parameters.AddWithValue("?", sIdField[1]);
            OleDbDataReader dr = cmd.ExecuteReader();

            while (dr.Read())
            {
                sFolder = dr["DPRDeviceLocalFolder"].ToString();
                sUsername = dr["DPRTargetUserName"].ToString();  
            }
            dr.Close();
            return sUsername + "/" + sFolder;
        }

        /// <summary>
        /// Moves every photo named in the JFL from DesktopData\ImageLibrary to the package's device
        /// folder. Only the part after the '/' in sData is used as the destination; the user part
        /// is ignored. Every field value on every line that contains ".JPG" (case-sensitive) counts
        /// as a photo reference.
        /// </summary>
        private void ProccessPhotosInSingleJFL(string sJFL,string sData)
        {
            string[] sLines = File.ReadAllLines(sJFL);
            string[] sUserFolder = sData.Split('/');
            string toPath = sUserFolder[1];
            string fromPath = GetMyDaldarixDesktopDataFolder() + "\\ImageLibrary";
            for (int i = 0; i < sLines.Length; i++)
            {
                List<string> FieldNames = pelritoUtils.ExtractJSONFieldNames(sLines[i]);
                foreach (string sFieldName in FieldNames)
                {
                    string sField = pelritoUtils.ExtractJSONfield(sFieldName, sLines[i]);
                    string sPhotoFile = "";
                    string sTo = toPath;
                    if (sField.Contains(".JPG"))
                    {

                        // Several photos share one field separated by semicolons, for example
                        // "a.JPG; b.JPG" moves ImageLibrary\a.JPG and ImageLibrary\b.JPG after
                        // trimming the spaces.
                        if (sField.Contains(";"))
                        {
                            string[] sPhotoFields = sField.Split(';');
                            foreach (string sSplitField in sPhotoFields)
                            {
                                string sPhotoName = sSplitField.Trim(' ');
                                sPhotoFile = fromPath + "\\" + sPhotoName;

                                // A name such as "..\x.JPG" resolves outside ImageLibrary, so it
                                // is not moved.
                                if (IsInsideFolder(fromPath, sPhotoFile))
                                {
                                    pelritoUtils.MoveFile(sPhotoFile, sTo);
                                }
                            }

                        }
                        else
                        {
                            sPhotoFile = fromPath + "\\" + sField;
                            if (IsInsideFolder(fromPath, sPhotoFile))
                            {
                                pelritoUtils.MoveFile(sPhotoFile, sTo);
                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Reports whether sPath resolves to a location under sBaseFolder. Both paths are made
        /// absolute first, and one separator is forced onto the end of the base so that a sibling
        /// such as ImageLibrary2\x.JPG does not pass the prefix test for ImageLibrary. The
        /// comparison ignores case. A path that GetFullPath rejects gives false instead of an
        /// exception.
        /// </summary>
        private static bool IsInsideFolder(string sBaseFolder, string sPath)
        {
            try
            {
                string sFullBase = Path.GetFullPath(sBaseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                string sFullPath = Path.GetFullPath(sPath);
                return sFullPath.StartsWith(sFullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Manual trigger for the export, with the same flow as a .TXT argument but using whatever
        /// _settingsFile holds; when it is empty InitaliseSettings falls back to Settings.txt.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            InitaliseSettings(_settingsFile);
            CheckForAssigments();
        }
        /// <summary>
        /// Export run: opens the connection, writes every pending package, then closes the
        /// connection and the form, so the application ends after one run.
        /// </summary>
        private void CheckForAssigments()
        {
            OpenDB();
            RetreivePackageRecord();

            _cn.Close();
            Close();
        
        }

        /// <summary>
        /// Builds a SQL Server OLE DB connection string from the loaded settings. A non-empty User
        /// selects SQL login with the stored password; an empty User selects Windows integrated
        /// security. Open throws if the server cannot be reached, and nothing here catches it.
        /// </summary>
        private void OpenDB()
        {
            string connectionstring = "";
            if (_sUser != "")
            {
                connectionstring = "Provider=sqloledb;Data Source=" + _sServer + ";MultipleActiveResultSets=True;Initial Catalog=" + _sDBname + ";User Id=" + _sUser + ";Password=" + _sPassword + ";";
            }
            else
            {
                connectionstring = "Provider=sqloledb;Server=" + _sServer + ";Database=" + _sDBname + ";Integrated Security=SSPI ";

            }
            _cn = new OleDbConnection(connectionstring);
            _cn.Open();
        }

        /// <summary>
        /// Exports every package that has a DPRDatePopulated value. A package is skipped only when
        /// it was populated strictly before its last extraction; for example populated at 10:00 and
        /// extracted at 11:00 is skipped, equal times or an empty DPRDateExtracted are processed. A
        /// text that does not parse leaves DateTime.MinValue, so an unparsable populated date with
        /// a valid extracted date is skipped. For each exported package the user folders and empty
        /// output files are created, the layers are written, and DPRDateExtracted is stamped.
        /// </summary>
        private void RetreivePackageRecord()
        {
            //MainProccess
            string sql = "SELECT DPRItemAutoGUID,DPRSurveyClass,DPRTargetDevice,DPRTargetUserName,DPRDatePopulated,DPRDateExtracted FROM  [mgisDevicePackageDefns] WHERE DPRDatePopulated IS NOT NULL";
            string sJFL = "";
            string sUserName = "";
            AddLog("Running:"+sql);
            OleDbCommand cmd = new OleDbCommand(sql, _cn);
            OleDbDataReader dr = cmd.ExecuteReader();
            Guid sPackageItemGuid;

            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    string sJobDesc = dr["DPRSurveyClass"].ToString();
                    // GetGuid(0) reads DPRItemAutoGUID because it is the first column of the
                    // SELECT above; changing the column order changes this.
                    sPackageItemGuid = dr.GetGuid(0);
                    // The class~guid name becomes the JFL file name and header Name;
                    // GetGarmelioPhotoFolder and CreateReturnsTable split on '~' and take element
                    // 1 as the package guid.
                    sJFL = sJobDesc + "~" + dr["DPRItemAutoGUID"].ToString();
                    sUserName = dr["DPRTargetUserName"].ToString();

                    AddLog("Testing:" + sJFL);
                        DateTime dtPopulated;
                        DateTime.TryParse(dr["DPRDatePopulated"].ToString(), out dtPopulated);
                        //test if there is a record for Date Extracted on the database
                        string sDateExtracted = dr["DPRDateExtracted"].ToString();
                        if(sDateExtracted != "")
                        {
                            DateTime dtExtracted;
                            DateTime.TryParse(dr["DPRDateExtracted"].ToString(), out dtExtracted);
                            if(dtPopulated < dtExtracted)
                            {
                                AddLog("PreDone:");
                                continue;
                            }
                            
                        }

                        AddLog("Extract:" + sJFL);
                        string OutboxFile = GetMyDaldarixOutboxFolder() + "\\" + sUserName + "\\" + sJFL + ".JFL";
                    
                        CreateUserDir(sUserName);
                        // Append-mode writers create both files when they are missing and keep
                        // existing content. RetrieveFormDefines then deletes the JFL again so that
                        // BuildJFL starts a fresh header.
                        CreateJFLAndDataFile(OutboxFile);

                        RetriveLayerRecord(sPackageItemGuid, sJFL,  OutboxFile);
                    

                        // The update matches on DPRSurveyClass rather than the package guid, so
                        // every package row with the same survey class gets the new extraction
                        // time.
                        string sUpdate = "UPDATE [dbo].[mgisDevicePackageDefns] SET[DPRDateExtracted] = GETDATE() WHERE DPRSurveyClass = ?";

                        OleDbCommand cmd1 = new OleDbCommand(sUpdate, _cn);
                        cmd1.Parameters.AddWithValue("?", sJobDesc);
                        cmd1.ExecuteNonQuery();

                }
            }
            dr.Close();
            AddLog("AssignComplete");
        }

        /// <summary>
        /// Creates the per-user subfolders in Outbox, Inbox and Sent; existing folders are left as
        /// they are.
        /// </summary>
        private void CreateUserDir(string sUser)
        {
            System.IO.Directory.CreateDirectory(GetMyDaldarixOutboxFolder() + "\\" + sUser);
            System.IO.Directory.CreateDirectory(GetMyDaldarixInboxFolder() + "\\" + sUser);
            System.IO.Directory.CreateDirectory(GetMyDaldarixSentFolder() + "\\" + sUser);
        }

        /// <summary>
        /// The .JFL receives feature lines from BuildJFL, and the .txt with the same base name
        /// receives the key:"value" lookups from SetSetting.
        /// </summary>
        private void CreateJFLAndDataFile(string sJFLOutBox)
        {
            TextWriter tw = new StreamWriter(sJFLOutBox, true);
            tw.Close();

            tw = new StreamWriter(Path.ChangeExtension(sJFLOutBox, ".txt"), true);
            tw.Close();
        }

        /// <summary>
        /// Appends one line to a daily log named by a month-day-two-digit-year prefix plus
        /// AppAction.txt. The log folder must already exist, which is why timer1_Tick creates it
        /// before the first AddLog call.
        /// </summary>
        private void AddLog(string sContent)
        {
            String sLogFile = _sLogFilePath + "\\" + DateTime.Now.ToString("MM-dd-yy") + "AppAction.txt";

            if (!File.Exists(sLogFile))
            {
                using (File.Create(sLogFile))
                  {
                    
                }
            }
            using (StreamWriter w = File.AppendText(sLogFile))
            {
                w.WriteLine(sContent);
            }
        }

        /// <summary>
        /// Same daily-file scheme as AddLog but with SQLStatment.txt; CreateReturnsTable and
        /// CheckIsValueCoordinate write failed statements and their error messages here.
        /// </summary>
        private void SQlStatmentsFile(string sContent)
        {
            String sLogFile = _sLogFilePath + "\\" + DateTime.Now.ToString("MM-dd-yy") + "SQLStatment.txt";

            if (!File.Exists(sLogFile))
            {
                using (File.Create(sLogFile))
                {

                }
            }
            using (StreamWriter w = File.AppendText(sLogFile))
            {
                w.WriteLine(sContent);
            }
        }


        /// <summary>
        /// Reads the layers of one package into four parallel lists: entry i of each list belongs
        /// to the same layer row, and RetrieveFormDefines indexes them together with the same i.
        /// GetGuid(0) takes the first column returned by SELECT *, which is used as the layer guid.
        /// </summary>
        private void RetriveLayerRecord(Guid PackageGuid, string sJFLName, string sJFLOutBoxFile)
        {
            List<Guid> LayerItemIDs = new List<Guid>();
            List<string> Geomtypes = new List<string>();
            List<string> DisplaStyles = new List<string>();
            List<string> DisplayColors = new List<string>();
            string sql = "SELECT * FROM [mgisPackageLayerDefns] WHERE DLDPackageGUID = ?";
            OleDbCommand cmd = new OleDbCommand(sql, _cn);
            cmd.Parameters.AddWithValue("?", PackageGuid);
            OleDbDataReader dr = cmd.ExecuteReader();

            while (dr.Read())
            {
                 
                LayerItemIDs.Add(dr.GetGuid(0));
                Geomtypes.Add(dr["DLDObjectGeomType"].ToString());
                DisplaStyles.Add(dr["DLDObjectDisplayStyle"].ToString());
                DisplayColors.Add(dr["DLDObjectDisplayColor"].ToString());
            }
            dr.Close();
            RetrieveFormDefines(LayerItemIDs, sJFLName, Geomtypes, DisplaStyles, DisplayColors, sJFLOutBoxFile, PackageGuid.ToString());

        }

        /// <summary>
        /// For each layer, writes its primary forms and their nested (non-primary) forms. Per
        /// primary form row the order is: collect nested class names, record class to form guid in
        /// the .txt lookup, write features with BuildJFL, write the primary .JSN with the nested
        /// classes as children, then write one .JSN per nested class. sNestedForm is cleared after
        /// each primary row so children do not carry over to the next one.
        /// </summary>
        private void RetrieveFormDefines(List<Guid> sParentLayerGuid, string sJFLName, List<string> sGeomtypes, 
                                            List<string> sDisplayStyles, List<string> sDisplayColors, string sJFLOutBoxFile,
                                         string sPackageGuid)
        {
            // The JFL sits in Outbox\<user>, so this is the user name that BuildJFL writes into
            // the header.
            string sFolderName = Path.GetFileName(Path.GetDirectoryName(sJFLOutBoxFile));
            // Removing the JFL makes the first BuildJFL call of this package see no file and write
            // the header line.
            DeleteFile(sJFLOutBoxFile);

            List<string> sNestedForm = new List<string>();


            for (int i = 0; i < sParentLayerGuid.Count; i++)
            {
                string sql = "SELECT * FROM [mgisLayerFormDefns] WHERE DFDFormIsPrimary=1 AND DFDParentLayerGuid = ?";
                OleDbCommand cmd = new OleDbCommand(sql, _cn);
                cmd.Parameters.AddWithValue("?", sParentLayerGuid[i]);
                OleDbDataReader dr = cmd.ExecuteReader();
             
                while (dr.Read())
                {
                    string sLayerClass = dr["DFDLayerClass"].ToString();
                    string sSchemaSourceData = dr["DFDSchemaSourceData"].ToString();
                    string sSchemaAttributeDefnsScripts = dr["DFDSchemaAttributeDefns"].ToString();
                    string sLayerGuid = dr["DFDParentLayerGUID"].ToString();
                    string sFormGuid = dr["DFDFormAutoGuid"].ToString();
                    string sFormIsPrimary = dr["DFDFormIsPrimary"].ToString();




                    //find any nested forms for the parentguid
                    string sql1 = "SELECT* FROM mgisLayerFormDefns WHERE DFDParentLayerGuid = ? AND DFDFormIsPrimary = 0";
                    OleDbCommand cmd1 = new OleDbCommand(sql1, _cn);
                    cmd1.Parameters.AddWithValue("?", sLayerGuid);
                    OleDbDataReader dr1 = cmd1.ExecuteReader();
                    // Every non-primary form that shares this parent layer counts as a nested form
                    // of the primary form.
                    while (dr1.Read())
                    {
                        sNestedForm.Add(dr1["DFDLayerClass"].ToString());

                    }

                    if (sLayerClass != "")
                    {
                        // write to jfl file
                        SetSetting(sLayerClass, sFormGuid, Path.ChangeExtension(sJFLOutBoxFile, ".txt"));
                    }

                    // A form without a source-data query still gets its .JSN below but adds no
                    // feature lines to the JFL.
                    if (sSchemaSourceData != "")
                    {
                        BuildJFL(sSchemaSourceData, sLayerClass, sJFLName, sFolderName, sGeomtypes[i], sDisplayColors[i], sDisplayStyles[i], sJFLOutBoxFile, sFormIsPrimary);
                    }

                    // An empty parent-form argument makes BuildForm treat this as a parent, so the
                    // nested class names go into ChildFeatures.
                    BuildForm(sSchemaAttributeDefnsScripts, sLayerClass, sGeomtypes[i], sDisplayColors[i], sDisplayStyles[i], sJFLOutBoxFile, sNestedForm, "",sPackageGuid);
                    cmd1.Dispose();
                    dr1.Close();
                    int j = 0;
                      foreach (string sform in sNestedForm)
                        {
                            List<string> sNestedFormLayers = new List<string>();

                            // The nested query is run again so that the schema script, source data
                            // and form guid of each nested form are available; j pairs the j-th
                            // class collected earlier with the j-th row of this run.
                            cmd1 = new OleDbCommand(sql1, _cn);
                            cmd1.Parameters.AddWithValue("?", sLayerGuid);
                            dr1 = cmd1.ExecuteReader();
                            List<string> sSchemaSourceData1 = new List<string>();
                            List<string> sSchemaAttributeDefnsScripts1 = new List<string>();
                            List<string> sFormGuid1 = new List<string>();
                            while (dr1.Read())
                            {

                                    sSchemaSourceData1.Add(dr1["DFDSchemaSourceData"].ToString());
                                    sSchemaAttributeDefnsScripts1.Add(dr1["DFDSchemaAttributeDefns"].ToString());
                                    sFormGuid1.Add(dr1["DFDFormAutoGuid"].ToString());
                                
                            }
                            dr1.Close();
                            if (sLayerClass != "")
                            {
                                // write to jfl file
                                SetSetting(sform, sFormGuid1[j], Path.ChangeExtension(sJFLOutBoxFile, ".txt"));
                            }

                            // The primary class is passed as parent, which makes BuildForm build
                            // child styling and a default parent reference, and the child list is
                            // empty.
                            BuildForm(sSchemaAttributeDefnsScripts1[j], sform, sGeomtypes[i], sDisplayColors[i], sDisplayStyles[i], sJFLOutBoxFile, sNestedFormLayers, sLayerClass,sPackageGuid);
                            j++;
                        }
                        sNestedForm.Clear();
                   
                }
                dr.Close();

            }

        }

        /// <summary>
        /// Runs the layer's source-data SQL from the database and appends one JFL line per feature.
        /// Rows are grouped by the guid in the first column: consecutive rows with the same guid
        /// add ColumnName:"value" pairs to the current line, and a new guid flushes that line and
        /// starts another. The final line is flushed after the loop. The query may run for up to
        /// 300 seconds.
        /// </summary>
        private void BuildJFL(string sSchemaSourceData, string sClassName, string sJFLName, string sUserName, string sGeomType, string sDisplayColor, string sDisplayTypes, string sJFLOutboxFile,
                                string sIsPrimary)
        {
            Guid currentID = Guid.Empty;
            Guid lastID = Guid.Empty;
            OleDbCommand cmd = new OleDbCommand(sSchemaSourceData, _cn);
            cmd.CommandTimeout = 300;
            OleDbDataReader dr = cmd.ExecuteReader();
            string sFeatureType = sClassName;
            string sJFLLine = "";
            // Starts at 1 so that a missing file counts as new and gets a header; an existing file
            // replaces this with its byte length.
            long iJFLSize = 1;                                                                          //check if its a new JFL, //add header etc
            if (File.Exists(sJFLOutboxFile))
            {
                iJFLSize = new System.IO.FileInfo(sJFLOutboxFile).Length;
                string[] sJFLRead = File.ReadAllLines(sJFLOutboxFile);
                // An existing JFL gets this class added to the header FeatureList; for example
                // FeatureList "Fence" becomes "Fence+Sign" when the Sign layer is written.
                string sFeatureList = ExtractJSONfield("FeatureList", sJFLRead[0]);
                string sFeatureListNew = MakeJSNPair("FeatureList", sFeatureList + "+" + sFeatureType);

                string sJFLNewest = File.ReadAllText(sJFLOutboxFile);
                // The whole text is rewritten with the old pair replaced by the new one, so the
                // first line keeps its place at the top.
                sJFLNewest = sJFLNewest.Replace(MakeJSNPair("FeatureList", sFeatureList), sFeatureListNew);

                File.WriteAllText(sJFLOutboxFile, sJFLNewest);

            }
            // Writes the header that ProcessJFL and GetGarmelioPhotoFolder read back: Name holds
            // class~guid, DBSettings holds the settings file path, and FeatureList lists the
            // classes.
            if (iJFLSize == 1)
            {
                string sJobline = MakeJSNPair("Name", sJFLName) + ",";
                sJobline += MakeJSNPair("JobDesc", "") + ",";
                sJobline += MakeJSNPair("User", sUserName) + ",";
                sJobline += MakeJSNPair("DateCreated", DateTime.Now.ToString("dd/MM/yyyy")) + ",";
                sJobline += MakeJSNPair("JobExportFormat", "GarmeLio")+ ",";
                sJobline += MakeJSNPair("Company",_sCompany) + ",";
                sJobline += MakeJSNPair("DBSettings", _settingsFile) +  ",";
                sJobline += MakeJSNPair("FeatureList", sFeatureType);
                AddToJFLFile(sJobline, sJFLOutboxFile);

            }


            while (dr.Read())
            {
                currentID = dr.GetGuid(0);
                string sIDField = dr["ColumnName"].ToString();
                string sDataType = dr["DataType"].ToString();
                string sData = "";
                // Point style is "color,symbol,1" and line style drops the trailing 1; for example
                // color 255 with Dash gives "255,7,1" and "255,7".
                string sStyling = sDisplayColor + "," + StyleSymbolNumber(sDisplayTypes) + ",1";
                string sLineStyling = sDisplayColor + "," + StyleSymbolNumber(sDisplayTypes);


                switch (sDataType)
                {
                    case "Picklist":
                        // An integer code is kept together with its text, for example 3 and Good
                        // give "3|Good"; on import CreateReturnsTable keeps only the part before
                        // the '|'.
                        string sPickvalue = dr["RCAValueInteger"].ToString();
                        if (sPickvalue != "")
                        {
                            sData = dr["RCAValueInteger"].ToString() + "|" + dr["RCAValueText"].ToString();
                        }
                        else
                        {
                            sData = dr["RCAValueText"].ToString();
                        }
                        break;
                    case "Text":
                        sData = dr["RCAValueText"].ToString();
                        break;
                    case "Geometry":
                        // Geometry values are stored under the fixed name _GEOM, which
                        // ProcessSingleFile maps back to assetgps or conditiongps.
                        sIDField = "_GEOM";
                        sData = dr["RCAValueText"].ToString();
                        // "POINT (1 2)" becomes "POINT(1 2)".
                        sData = sData.Replace(" (", "(");
                        if (sData.Contains("LINESTRING"))
                        {
                            sStyling = sLineStyling;
                            // When a line geometry arrives after the feature line has already
                            // started, the _STYLE value written with the first row is replaced
                            // with the line styling.
                            if (currentID == lastID)
                                sJFLLine = sJFLLine.Replace(ExtractJSONfield("_STYLE", sJFLLine), sLineStyling);
                        }
                        break;
                    case "Integer":
                        sData = dr["RCAValueInteger"].ToString();
                        break;
                    case "Guid":
                        sData = dr["RCAValueGUID"].ToString();
                        break;
                    case "Float":
                    {
                        try
                        {
                            // If reading the decimal column throws, for example because the query
                            // does not return it, the value stays empty but the pair is still
                            // written.
                            sData = dr["RCAValueDecimal"].ToString();
                        }
                        catch (Exception)
                        {

                        }
                        break;
                    }
                    case "Decimal":
                        {
                            try
                            {
                                sData = dr["RCAValueDecimal"].ToString();
                            
                            }
                            catch (Exception)
                            {

                            }
                            break;
                        }
                    // Unknown data types still add a pair below, with an empty value.
                    default:
                        break;

                }
                if (currentID == lastID)
                {
                    sJFLLine += MakeJSNPair(sIDField, sData) + ",";
                }
                else
                {
                    if (sJFLLine != "")
                    {
                        AddToJFLFile(sJFLLine, sJFLOutboxFile);
                    }
                    // Every feature line starts with _FOID, _CLASS and _STYLE. The style comes
                    // from the row that opened the feature, except for the line-geometry case
                    // above.
                    sJFLLine = MakeJSNPair("_FOID", currentID.ToString()) + "," + MakeJSNPair("_CLASS", sClassName) + "," +  MakeJSNPair("_STYLE", sStyling) + ",";
                    sJFLLine += MakeJSNPair(sIDField, sData) + ",";
                }
                lastID = currentID;

            }
            dr.Close();
            if (sJFLLine != "")
            {
                AddToJFLFile(sJFLLine, sJFLOutboxFile);
            }

        }
        /// <summary>
        /// Maps a display style name to its symbol number. Empty or unknown names give 1, the same
        /// as Cone.
        /// </summary>
        private int StyleSymbolNumber(string sDisplayTypes)
        {
            switch (sDisplayTypes)
            {
                case "Cone":
                    return 1;
                case "Square":
                    return 2;
                case "Dot":
                    return 3;

                case "Circle":
                    return 4;
                case "Diamond":
                    return 5;
                case "Triangle":
                    return 6;
                case "Dash":
                    return 7;
                case "Star":
                    return 8;
            }
            return 1;
        }

        /// <summary>
        /// Writes Forms\&lt;form&gt;.JSN: a header object with FeatureType, FeatureStyling,
        /// FeatureShortName and either ChildFeatures (parent) or fixed point styling (child), then
        /// a '[' line, one object per column returned by the schema script, and ']'. The .txt
        /// lookup also receives form-column to parameter-guid entries that the import uses. An
        /// empty form name returns before any query runs, which also keeps the Substring(0, 1)
        /// calls below valid.
        /// </summary>
        private void BuildForm(string sSchemaAttributeDefnsScripts, string sFormName, string sType, string sColor, string sStyle, string sJFLOutBoxFile, List<string> sChildFeatures, string sParentForm,string sPackageGuid)
        {
            if (sFormName == "")
                return;
            OleDbCommand cmd = new OleDbCommand(sSchemaAttributeDefnsScripts, _cn);
            OleDbDataReader dr = cmd.ExecuteReader();

            bool bIsChild = false;
            string sFormLine = "";
            string sFeatureStyling = "";
            string sChildFeatureList = "";
            string sStyling = sColor + "," + StyleSymbolNumber(sStyle) + ",1";
            // Polyline layers are written as Linear with the two-part line styling used for
            // LINESTRING features in BuildJFL.
            if (String.Equals("Polyline", sType, StringComparison.OrdinalIgnoreCase))
            {
                sStyling = sColor + "," + StyleSymbolNumber(sStyle);
                sType = "Linear";
            }
           

            if (sParentForm != "")
            {
                bIsChild = true;
            }
            else
            {
                foreach (string sForm in sChildFeatures)
                {
                    sChildFeatureList += sForm + ",";
                }
                sChildFeatureList = sChildFeatureList.TrimEnd(new char[] { ',' });
            }

            if (bIsChild)
            {
                // Children always appear as points styled "color,8" and have no ChildFeatures
                // entry.
                sFeatureStyling = "{" + MakeJSNPair("FeatureType", "Point") + "," + MakeJSNPair("FeatureStyling", sColor + ",8") + "," + MakeJSNPair("FeatureShortName", sFormName.Substring(0, 1));
            
            }
            else
            {
                sFeatureStyling = "{" + MakeJSNPair("FeatureType", sType) + "," + MakeJSNPair("FeatureStyling", sStyling) + "," + MakeJSNPair("FeatureShortName", sFormName.Substring(0, 1)) + "," + MakeJSNPair("ChildFeatures", sChildFeatureList);

            }
            sFeatureStyling = sFeatureStyling + "}," ;
            // The header text stays inside sFormLine, so the Preview changes below update it with
            // Replace on sFormLine.
            sFormLine = sFeatureStyling + Environment.NewLine + "[";

            while (dr.Read())
            {
                string columnName = dr["DCDColumnName"].ToString();
                string sColumnCaption = dr["DCDColumnCaption"].ToString();
                string sColumnDataType = dr["DCDParameterDataType"].ToString();
                string sGuid = dr["DCDParameterGUID"].ToString();
                string sMaxLength = dr["DCDTextMaxLength"].ToString();
                string sIsPrimaryValue = dr["DCDValueIsPrimary"].ToString();
                // The column text must read True or False, because Convert.ToBoolean accepts
                // nothing else for a string.
                bool bIsPrimaryRecordIdent = Convert.ToBoolean(dr["IsPrimaryRecordIdentifier"].ToString());
                string sIsMendatory = dr["DCDValueIsMandatory"].ToString();
                string sIsReadonly = dr["DCDValueIsReadOnly"].ToString();
                string sIsRepeated = "";
                try
                {
                    // The repeated flag is optional; when the script does not return the column,
                    // reading it throws and the flag stays empty.
                    sIsRepeated = dr["DCDValueIsRepeated"].ToString();
                }
                catch
                {
                }
                string sIsIdentifier = dr["DCDValueIsIdentifier"].ToString();
                string sIsSecondary = "";
                if (!bIsChild)
                {
                    // Only parents read the secondary flag, so for children the secondary preview
                    // step below never runs.
                    sIsSecondary = dr["DCDValueIsSecondary"].ToString();
                }
                //preview building 
                if (sIsPrimaryValue == "True" || sIsPrimaryValue == "1")
                {
                    string sValue = pelritoUtils.ExtractJSONfield("Preview", sFeatureStyling);
                    string sPreviewStyling;
                    if (sValue == "")
                    {
                        // The first primary column removes the trailing "}," and adds Preview and
                        // MapAnno; for example a primary column Ref gives
                        // ...FeatureShortName:"T",Preview:"Ref",MapAnno:"1"},.
                        sPreviewStyling = sFeatureStyling.Remove(sFeatureStyling.Length - 2) + "," + MakeJSNPair("Preview", columnName) + "," + MakeJSNPair("MapAnno", "1");
                        sPreviewStyling = sPreviewStyling + "},";
                        sFormLine = sFormLine.Replace(sFeatureStyling, sPreviewStyling);
                        sFeatureStyling = sPreviewStyling;
                    }
                    else
                    {
                        // Later primary columns extend the list, so a second primary column Size
                        // makes Preview "Ref,Size".
                        sPreviewStyling = sFeatureStyling.Remove(sFeatureStyling.Length - 2).Replace(MakeJSNPair("Preview", sValue), MakeJSNPair("Preview", sValue + "," + columnName));
                        sPreviewStyling = sPreviewStyling + "},";
                        sFormLine = sFormLine.Replace(sFeatureStyling, sPreviewStyling);
                        sFeatureStyling = sPreviewStyling;
                    }
                }
                if (sIsSecondary == "True" || sIsSecondary == "1")
                {
                    string sValue = pelritoUtils.ExtractJSONfield("Preview", sFeatureStyling);
                    string[] sV = sValue.Split(',');
                    // A secondary column is appended only while Preview holds fewer than three
                    // names. When no Preview exists yet, the search text Preview:"" is not in the
                    // header, so nothing changes.
                    if (sV.Length < 3)
                    {
                        string sPreviewStyling = sFeatureStyling.Replace(MakeJSNPair("Preview", sValue), MakeJSNPair("Preview", sValue + "," + columnName));
                        sFormLine = sFormLine.Replace(sFeatureStyling, sPreviewStyling);
                        sFeatureStyling = sPreviewStyling;
                    }
                }

                string sData = "";
                if (sColumnDataType == "Text")
                {
                    // A text length of 0 is written as 512.
                    if (sMaxLength == "0")
                    {
                        sMaxLength = "512";
                    }
                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Text") + "," + MakeJSNPair("FieldLength", sMaxLength) + "},";
                }
                else if (sColumnDataType == "Longtext" || sColumnDataType == "Textlong")
                {

                    // The length 999 marks long text; FindFieldType maps a Text field with length
                    // 999 to DDRValueTextLong.
                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Text") + "," + MakeJSNPair("FieldLength", "999") + "},";
                }
                else if (sColumnDataType == "Guid")
                {
                    if (bIsPrimaryRecordIdent && bIsChild)
                    {
                        // In a child form the record identifier defaults to the parent class name
                        // plus .TXT.
                        sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Text") + "," + MakeJSNPair("Default", sParentForm + ".TXT") + "," + MakeJSNPair("FieldLength", "42") + "},";
                    }
                    else if (bIsPrimaryRecordIdent && !bIsChild)
                    {
                        //this makes these fields disappear
                        sData = "";
                    }
                    else
                    {
                        sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Text") + "," + MakeJSNPair("FieldLength", "42") + "},";
                    }
                }
                else if (sColumnDataType == "Picklist")
                {
                    // The entries come as value|caption pairs; FindFieldType returns DDRValueInt
                    // for a list containing '|'.
                    string sList = GetListForField(dr["DCDParameterPickList"].ToString(),sPackageGuid);
                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "List") + "," + MakeJSNPair("ListEntries", sList) + "},";
                }
                else if (sColumnDataType == "Date" || sColumnDataType == "Datetime")
                {
                    if(bIsChild)
                    {
                        sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Date/Time") + "," + MakeJSNPair("Default", "!TS") + "},";

                    }
                    else
                    {

                        // Parent forms get a list with a blank entry and !TS instead of a date
                        // field; because that list has no '|', FindFieldType maps it to
                        // DDRValueText, so the value is not reformatted as a date on import.
                        sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "List") + "," + MakeJSNPair("ListEntries", " ,!TS") + "},";
                    }
                        

                }
                else if (sColumnDataType == "Integer")
                {

                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Numeric") + "," + MakeJSNPair("FieldLength", "8") + "," + MakeJSNPair("FieldDecimals", "0") + "},";
                }
                else if (sColumnDataType == "Double")
                {

                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Numeric") + "," + MakeJSNPair("FieldLength", "12") + "," + MakeJSNPair("FieldDecimals", "6") + "},";
                }
                else if (sColumnDataType == "Float")
                {

                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Numeric") + "," + MakeJSNPair("FieldLength", "8") + "," + MakeJSNPair("FieldDecimals", "2") + "},";

                }
                else if (sColumnDataType == "Decimal")
                {

                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Numeric") + "," + MakeJSNPair("FieldLength", "8") + "," + MakeJSNPair("FieldDecimals", "2") + "},"; 

                }
                else if (sColumnDataType == "Geometry")
                {
                    // Geometry columns are not form fields; the feature geometry travels as _GEOM
                    // in the JFL.
                    sData = "";

                }
                else if (sColumnDataType == "Photo")
                {
                   sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Photo") + "},";
                }
                else
                {
                    if (sMaxLength == "0")
                    {
                        sMaxLength = "512";
                    }
                    sData = "{" + MakeJSNPair("FieldName", columnName) + "," + MakeJSNPair("FieldDesc", sColumnCaption) + "," + MakeJSNPair("FieldType", "Text") + "," + MakeJSNPair("FieldLength", sMaxLength) + "},";
                }

                //atachs order
                if (sData != "")
                {
                    //Order MUST be 
                    //{FieldNname, FieldDesc, FieldType, FieldLength, FieldDecimals, Default, ReadOnly, Mandatory,ListEntries, Preview},

                    if (sIsMendatory == "True")
                    {
                        // Each flag strips the closing "}," and appends its pair. Only the exact
                        // text True counts here, while the primary and secondary checks above also
                        // accept 1.
                        sData = sData.Remove(sData.Length - 2) + "," + MakeJSNPair("Mandatory", "True") + "},";
                    }
                    if (sIsIdentifier == "True" && sIsMendatory == "True")
                    {
                        sData = sData.Remove(sData.Length - 2) + "," + MakeJSNPair("Default", "!FOID") + "},";
                    }
                    if (sIsReadonly == "True")
                    {
                        sData = sData.Remove(sData.Length - 2) + "," + MakeJSNPair("ReadOnly", "True") + "},";
                    }
                    if (sIsRepeated == "True")
                    {
                        // When a column is both identifier-mandatory and repeated, two Default
                        // pairs are written, in this order.
                        sData = sData.Remove(sData.Length - 2) + "," + MakeJSNPair("Default", columnName + ".TXT") + "},";
                    }
                    
                    sFormLine = sFormLine + Environment.NewLine + sData;
                }

                //write to .txt(formname-fieldname)
                string sGuidPointer = sFormName + "-" + columnName;
                if (bIsPrimaryRecordIdent == true)
                {
                    SetSetting(sFormName + "-ParentField", columnName, Path.ChangeExtension(sJFLOutBoxFile, ".txt"));
                }
                SetSetting(sGuidPointer, sGuid, Path.ChangeExtension(sJFLOutBoxFile, ".txt"));


            }
            dr.Close();
            sFormLine = sFormLine + Environment.NewLine + "]";
            // The .JSN goes to the shared Forms folder, not a per-user folder, and replaces any
            // earlier file of the same name; FindFieldType reads it back on import.
            string FormFile = GetMyDaldarixFormsFolder() + "\\" + sFormName + ".JSN";
            DeleteFile(FormFile);
            AddToJSNFile(sFormLine, sFormName, FormFile);
        }
        /// <summary>
        /// Deletes a file if present; any error from the check or the delete is swallowed.
        /// </summary>
        void DeleteFile(string sPath)
        {
            try
            {
                if (File.Exists(sPath))
                {
                    File.Delete(sPath);
                }
            }
            catch
            {
            }
        }
        void AddToJSNFile(string sFormLine, string sFormName, string sPath)
        {
            // Appends, so the file holds only this form because BuildForm deletes it first.
            File.AppendAllText(sPath, sFormLine);

        }
       /// <summary>
       /// Returns the pick list entries for one package as "value|caption" joined by commas, for
       /// example "1|Good,2|Poor". With no rows the result is empty.
       /// </summary>
       private string GetListForField(string sPickListGuid,string sPackageGuid)
        {
            string sReturn = "";
            string sql = "SELECT * FROM  [mgisDevicePickListDefns] WHERE DPLPickListGUID = ? AND DPLParentGUID= ?";
            OleDbCommand cmd = new OleDbCommand(sql, _cn);
            cmd.Parameters.AddWithValue("?", sPickListGuid);
            cmd.Parameters.AddWithValue("?", sPackageGuid);
            OleDbDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                string sValue = dr["DPLItemValue"].ToString();
                string sCapton = dr["DPLItemCaption"].ToString();
                sReturn = sReturn + sValue + "|" + sCapton + ",";

            }
            dr.Close();
			return sReturn.TrimEnd(new char[] { ',' });
        }


        /// <summary>
        /// Strips leading and trailing commas, wraps the pairs in braces and ends the line with
        /// "},". For example `_FOID:"a",X:"1",` becomes `{_FOID:"a",X:"1"},`.
        /// </summary>
        void AddToJFLFile(string sSingleJFLLine, string sJFLOutboxFile)
        {
            string line = "{" + sSingleJFLLine.Trim(new char[] { ',' }) + "}," + Environment.NewLine;

            System.IO.File.AppendAllText(sJFLOutboxFile, line);

        }
        /// <summary>
        /// Every platform except Windows CE counts as a PC.
        /// </summary>
        public static bool isPC()
        {
            OperatingSystem osInfo = System.Environment.OSVersion;

            if (osInfo.Platform == PlatformID.WinCE) return false;
            else return true;
        }
        /// <summary>
        /// Resolves the Daldarix root. A Redirect.txt next to the executable that names an existing
        /// folder gives that folder plus "\&lt;company&gt; Daldarix", or plus a trailing separator
        /// when no company is set. Without that file, an application path containing Microsoft.NET
        /// reads a fixed redirect file and returns its folder with no company part. On Windows CE a
        /// root marker file selects the storage card folder. Everything else falls back to My
        /// Documents\Daldarix, with "\&lt;company&gt; Daldarix" or a trailing separator. A
        /// Redirect.txt whose folder does not exist goes straight to the My Documents fallback.
        /// </summary>
        public static string GetMyDaldarixFolder()
        { //On PC : Look for Redirect.txt in the application folder. If the file exists, read its contents.
        //The contents should be a valid directory path.

            if (isPC())
            {
                string path = getAppPath() + "\\Redirect.txt";
                if (System.IO.File.Exists(path))

                {
                    string lines = ReadCompleteFile(path);
                    // Line breaks are removed so that a file ending with a newline still names a
                    // valid folder.
                    lines = lines.Replace(Environment.NewLine, "");
                    if (System.IO.Directory.Exists(lines))
                    {
                        if(_sCompany!="")
                        {
                            lines = lines + "\\"+ _sCompany + " Daldarix";
                        }
                        else
                        {
                            lines = lines + "\\";
                        }
                        return lines;
                    }
                }
                else
                    if (getAppPath().Contains("Microsoft.NET")) //Use legacy version
                    { //Reads the hardcoded location
                        path = "C:\\daldarix\\Docs\\WebData\\Redirect.txt";
                        if (System.IO.File.Exists(path))
                        {
                            string lines1 = ReadCompleteFile(path);
                            lines1 = lines1.Replace(Environment.NewLine, "");
                            if (System.IO.Directory.Exists(lines1))
                                return lines1;
                        }
                    }
            }
            else
            {   
                if (System.IO.File.Exists("\\RunFromSD.mrk"))
                {
                    return "\\Storage Card\\My Documents\\DaldaRix";
                }
            }
            if(_sCompany!="")
            {
                string sDocFolder = GetMyDocsFolder() + "\\Daldarix\\" + _sCompany +" Daldarix";
                return sDocFolder;
            }
            else
            {
                return GetMyDocsFolder() + "\\Daldarix\\";
            }

        }
      

        /// <summary>
        /// The folder of the running assembly, where Redirect.txt is looked up.
        /// </summary>
        public static string getAppPath()
        {
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        }

        /// <summary>
        /// The Personal special folder is the user's documents folder.
        /// </summary>
        private static string GetMyDocsFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }


        /// <summary>
        /// A missing file gives an empty string instead of an exception.
        /// </summary>
        private static string ReadCompleteFile(string sRedirect)
        {
            if (!File.Exists(sRedirect))
            {
                return "";
            }

            return File.ReadAllText(sRedirect);
        }

        /// <summary>
        /// Each getter resolves GetMyDaldarixFolder again on every call, so results change once
        /// _sCompany is loaded or Redirect.txt changes.
        /// </summary>
        public static string GetMyDaldarixDesktopDataFolder()
        {
            return GetMyDaldarixFolder() + "\\DesktopData";
        }

        public static string GetMyDaldarixOutboxFolder()
        {
            return GetMyDaldarixFolder() + "\\DesktopData\\Outbox";
        }

        public static string GetMyDaldarixInboxFolder()
        {
            return GetMyDaldarixFolder() + "\\DesktopData\\Inbox";
        }

        public static string GetMyDaldarixSentFolder()
        {
            return GetMyDaldarixFolder() + "\\DesktopData\\Sent";
        }

        public static string GetMyDaldarixFormsFolder()
        {
            return GetMyDaldarixFolder() + "\\Forms";
        }

        /// <summary>
        /// Reads the value of an unquoted name in this code's name:"value" format. A comma is put
        /// in front of both the text and the pattern, so a name matches only at the start of the
        /// object or right after a comma: X matches `,X:` but not `AX:`. An exact-case match is
        /// tried first, then a case-insensitive one. The value runs from the quote after the colon
        /// to the next quote, so a value containing a quote is cut short. An empty name, a missing
        /// name or a missing closing quote gives "".
        /// </summary>
        public static string ExtractJSONfield(string sField, string sJSON)
        {
            if (sField == "") return "";
            int iPos, iPos2;

            sField = "," + sField + ":";
            // Removing CRLF lets this work on whole files, such as the settings lookups where each
            // key:"value", sits on its own line.
            sJSON = "," + sJSON.Replace("\r\n", "").Trim('{');



            iPos = sJSON.IndexOf(sField);
            if (iPos == -1)
                iPos = sJSON.ToLower().IndexOf(sField.ToLower());
            if (iPos == -1)
                return "";

            // iPos now points at the opening quote of the value; for `,X:"12",` the substring
            // below returns 12.
            iPos += sField.Length;

            iPos2 = sJSON.IndexOf("\"", iPos + 1);

            if (iPos2 == -1)
                return "";

            string sFinalString = sJSON.Substring(iPos + 1, iPos2 - iPos - 1);
            return sFinalString;
        }

        /// <summary>
        /// The value is inserted as is with no escaping, so a quote inside it ends the value when
        /// ExtractJSONfield reads it back.
        /// </summary>
        private string MakeJSNPair(string sFieldName, string sFieldValue)
        {
            return sFieldName + ":\"" + sFieldValue + "\"";
        }

        /// <summary>
        /// Stores or replaces one key:"value", line in a lookup file, keeping one line per key. A
        /// CRLF is put in front of the text so the first line also matches at a line start, and the
        /// position found in that longer text is the key's own index in stemp. The old line is
        /// removed through its ending CRLF and the new one is appended at the end. For example
        /// setting A=3 in "\r\nA:"1",\r\nB:"2",\r\n" gives "\r\nB:"2",\r\nA:"3",\r\n". Every write
        /// ends in CRLF, so a found line always has the terminator this removal expects.
        /// </summary>
        public static void SetSetting(string strSetting, string sVal, string strSettingFile)
        {
            string stemp = "";

            if (System.IO.File.Exists(strSettingFile))
            {
                stemp = System.IO.File.ReadAllText(strSettingFile);
            }

            strSetting = strSetting + ":";

            int pos = (PELRITONewLine() + stemp).IndexOf(PELRITONewLine() + strSetting);
            if (pos > -1)
            {
                int posEnd = stemp.IndexOf(PELRITONewLine(), pos + 1);
                if (posEnd > -1)
                {
                    stemp = stemp.Substring(0, pos) + stemp.Substring(posEnd + PELRITONewLine().Length);
                }
            }

            // Trailing newlines are removed so that repeated writes do not leave blank lines
            // between entries.
            stemp = stemp.TrimEnd('\r', '\n');
            stemp = stemp + PELRITONewLine() + strSetting + "\"" + sVal + "\"," + PELRITONewLine();
            System.IO.File.WriteAllText(strSettingFile, stemp);
        }

        /// <summary>
        /// Always CRLF, whatever the platform, so the line matching in SetSetting and the CRLF
        /// removal in ExtractJSONfield line up.
        /// </summary>
        public static string PELRITONewLine()
        {
            return "\r\n";
        }

        /// <summary>
        /// A missing file gives "". Otherwise the whole file is searched with ExtractJSONfield, so
        /// the first matching key wins.
        /// </summary>
        public static string GetSetting(string strSetting, string strSettingFile)
        {
            if (!System.IO.File.Exists(strSettingFile)) return "";

            System.IO.StreamReader objReader = new System.IO.StreamReader(strSettingFile);
            string strFileContents;
            strFileContents = objReader.ReadToEnd();
            objReader.Close();

            return ExtractJSONfield(strSetting, strFileContents);
        }


        /// <summary>
        /// Runs the import on one fixed inbox file of the form class~guid(n).JFL, after loading
        /// settings from _settingsFile.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            InitaliseSettings(_settingsFile);
            string hack = @"C:\Users\SampleUser\Documents\Daldarix\Sample Daldarix\DesktopData\inbox\SampleSurveyor\Safety Fence Survey~454c7cc6-bfdf-46a0-bfbf-c36a2f790ad5(3989).JFL";
            ProcessJFL(hack);
        }

        private void ProcessSingleFile(string sChangesJFL)
        {
            string[] sFilename = sChangesJFL.Split('(');
            string sOriginalJFl = sFilename[0] + ".JFL";
            sOriginalJFl = sOriginalJFl.Replace("\\inbox\\", "\\sent\\");
            int iUpdate = 1; //Refer Database model
            string[] sOLines = File.ReadAllLines(sOriginalJFl);    //Actually the patch file.
            string[] sCLines = File.ReadAllLines(sChangesJFL);     //Edited
            string sFolderName = Path.GetFileName(Path.GetDirectoryName(sChangesJFL));

            foreach (string sCL in sCLines)
            {
                // The header line has no _FOID and no FEATUREDELETE, so it is passed over.
                string sFind = ExtractJSONfield("_FOID", sCL);

                string sOL = FindOrignialLine(sOLines, sFind);

                string sEditDate = ExtractJSONfield("_EDITTED", sCL);
                string sCLASS = ExtractJSONfield("_CLASS", sCL);

                // The ParentField entry names the column that holds this record's parent guid;
                // when the class has none, the value is empty and CreateReturnsTable uses the
                // record's own _FOID.
                string idfull = GetSetting(sCLASS + "-ParentField", Path.ChangeExtension(sOriginalJFl, ".txt"));

                string insertfkfull = ExtractJSONfield(idfull, sCL);
                //new record
                if (sFind != "")
                {

                    if (sCLASS == "")
                    {
                        //skip as it has no class
                        continue;
                    }

                    // A _FOID that is not in the original means a feature created on the device:
                    // every field except underscore fields and assetidentifier is sent with action
                    // A.
                    if (sOL == "")
                    {

                        List<string> sFieldNames = ExtractJSONFieldNames(sCL);

                        foreach (string sField in sFieldNames)
                        {
                            string sValue1 = ExtractJSONfield(sField, sCL);
                            iUpdate = 1;
                            if (sField.StartsWith("_"))
                                continue;
                            if (sField == "assetidentifier")
                                continue;

                            CreateReturnsTable(sFind, insertfkfull, sField, sValue1, sEditDate, sOriginalJFl, sCLASS, iUpdate, sFolderName);

                        }
                        // The geometry is sent as conditiongps for classes whose name contains
                        // Condition in any case, otherwise as assetgps.
                        if (sCLASS.IndexOf("Condition", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            CreateReturnsTable(sFind, insertfkfull, "conditiongps", ExtractJSONfield("_GEOM", sCL), sEditDate, sOriginalJFl, sCLASS, iUpdate, sFolderName);

                        }
                        else
                        {
                            CreateReturnsTable(sFind, insertfkfull, "assetgps", ExtractJSONfield("_GEOM", sCL), sEditDate, sOriginalJFl, sCLASS, iUpdate, sFolderName);
                            Console.WriteLine("New RECORD:   " + sCL);
                        }
                    }

                    else
                    {

                        // A matching original line means an edit: only fields whose value differs
                        // are sent, with action U. Fields present only in the original are not
                        // checked. For example Height_m "3" in the original and "4" in the edit
                        // sends one row with value 4.
                        List<string> sFieldNames = ExtractJSONFieldNames(sCL);
                        for (int i = 0; i < sFieldNames.Count; i++)
                        {
                            string sValue1 = ExtractJSONfield(sFieldNames[i], sOL);
                            string sValue2 = ExtractJSONfield(sFieldNames[i], sCL);

                            iUpdate = 0;
                            if (sValue1 != sValue2)
                            {
                                Console.WriteLine(sFieldNames[i] + " : " + sValue2 + "(" + sValue1 + ")");
                                // _GEOM is renamed before the underscore test so that geometry
                                // changes are still sent, while _STYLE, _EDITTED and the other
                                // underscore fields are skipped.
                                if (sFieldNames[i] == "_GEOM") { sFieldNames[i] = sCLASS.IndexOf("Condition", StringComparison.OrdinalIgnoreCase) >= 0 ? "conditiongps" : "assetgps"; }
                                if (sFieldNames[i].StartsWith("_"))
                                    continue;
                                CreateReturnsTable(sFind, insertfkfull, sFieldNames[i], sValue2, sEditDate, sOriginalJFl, sCLASS, iUpdate, sFolderName);

                            }
                        }
                        Console.WriteLine("UPDATE:" + sOL);
                    }

                }
                else if (sFind == "")
                {
                    // A line without _FOID may carry FEATUREDELETE as "class,foid", for example
                    // "Tree,abc"; that sends one D row for class Tree and record abc with no
                    // field.
                    string sDelete = ExtractJSONfield("FEATUREDELETE", sCL);
                    if (sDelete != "")
                    {
                        iUpdate = 2;
                        string[] sRecord = sDelete.Split(',');
                        sCLASS = sRecord[0];
                        sFind = sRecord[1];
                        CreateReturnsTable(sFind, insertfkfull, "", "", sEditDate, sOriginalJFl, sCLASS, iUpdate, sFolderName);
                    }
                }
            }
        }
        /// <summary>
        /// Inserts one returned value. The package guid is the part after '~' in the original file
        /// name, the form guid comes from the lookup key "&lt;class&gt;" and the parameter guid
        /// from "&lt;class&gt;-&lt;field&gt;". By column position, DDRSourceParentGUID gets the
        /// parent guid, or the record's own FOID when there is no parent, and DDRFormRecordGUID
        /// gets the record's own FOID. The value column is chosen by FindFieldType and spliced into
        /// the column list. Insert errors are logged to the SQL statement file and processing
        /// continues.
        /// </summary>
        private void  CreateReturnsTable(string sFOID,string sParentFOID,string sFieldName, string sFieldValue, string sEditDate, string sOriginalJobName, string sCLASS,int iUpdate,string sEditUser)
        {
            //mgisDeviceDataReturns
            //===
            //DDRItemID
            //DDRSourcePackageGUID
            //DDRFormGUID
            //DDRParameterTypeGUID
            //DDRSourceParentGUID
            //DDRFormRecordGUID
            //DDRUpdateAction
            //DDRValueGUID,DDRValueInteger,DDRValueText,DDRValueDecimal,DDRValueBLOB,DDRValueTextLong
            //DDRValueDate,DDREditDate,DDREditUser
            //DDRItemAutoGUID
            string sDataFile = System.IO.Path.ChangeExtension(sOriginalJobName, ".txt");
            string[] sPackGuid = System.IO.Path.GetFileNameWithoutExtension(sOriginalJobName).Split('~');

            string sPackageGuid = sPackGuid[1];
            string sParentFormGuid = GetSetting(sCLASS, sDataFile);
            string sParamGuid = GetSetting(sCLASS + "-" + sFieldName, sDataFile);
            string sFormRecoridGuid = sParentFOID;
            if (sFormRecoridGuid == "")
            {
                sFormRecoridGuid = sFOID;
            }
            string sRecordID = sFOID;
            string sUpdateAction = UpdateAction(iUpdate);
            // FindFieldType runs before the try block below, so an exception from its file read or
            // queries leaves this method.
            string sFieldType = FindFieldType(sCLASS, sFieldName, sParentFormGuid, sParamGuid);
            // A delete has no field name, so the form's identifier column supplies the parameter
            // guid; with several rows the last one wins.
            if (sUpdateAction == "D" && sParamGuid == "")
            {
                string sIdentifierSelect = "SELECT [DCDParameterGUID] FROM [dbo].[mgisFormColumnDefns] WHERE DCDParentFormGuid = ? AND DCDValueIsIdentifier = 1";
                OleDbCommand cmdp2 = new OleDbCommand(sIdentifierSelect, _cn);
                cmdp2.Parameters.AddWithValue("?", sParentFormGuid);
                OleDbDataReader drpr2 = cmdp2.ExecuteReader();
                while (drpr2.Read())
                {
                    sParamGuid = drpr2["DCDParameterGUID"].ToString();
                }
                drpr2.Close();
            }
            if (sFieldType == "DDRValueDate")
            {
                sFieldValue = DateTimeFormated(sFieldValue);

            }
            // Pick list values keep only the code, so "3|Good" is stored as 3.
            if (sFieldValue.Contains('|'))
            {
                string[] arSfieldValue = sFieldValue.Split('|');
                sFieldValue = arSfieldValue[0];
            }

            if (sParamGuid == "")
            {
                Console.WriteLine(sCLASS + "   No Param");
            }
            bool isNull = false;
            // An empty integer or double value is sent as DBNull instead of an empty string.
            if ((sFieldValue == "" && sFieldType == "DDRValueInt") || (sFieldValue == "" && sFieldType == "DDRValueDbl"))
            {
                isNull = true;
            }

            string sInsert;
            // When FindFieldType returns an empty type the column list gets an empty entry, so the
            // insert fails in the try block below and the statement is logged.
            sInsert = "INSERT INTO [mgisDeviceDataReturns] (DDRSourcePackageGUID,DDRFormGUID,DDRParameterTypeGUID,DDRSourceParentGUID,DDRFormRecordGUID,DDRUpdateAction," + sFieldType + ",DDREditDate,DDREditUser)";
            sInsert = sInsert + " VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?)";
            List<object> oValues = new List<object> { sPackageGuid, sParentFormGuid, sParamGuid, sFormRecoridGuid, sRecordID, sUpdateAction };
            if (!isNull)
                oValues.Add(sFieldValue);
            else
            {
                oValues.Add(DBNull.Value);
                isNull = false;

            }
            oValues.Add(DateTimeFormated(sEditDate));
            oValues.Add(sEditUser);

            // A delete sends no value column and uses the current time as its edit date instead of
            // the line's _EDITTED.
            if (sUpdateAction == "D")
            {
                sInsert = "INSERT INTO [mgisDeviceDataReturns] (DDRSourcePackageGUID,DDRFormGUID,DDRParameterTypeGUID,DDRSourceParentGUID,DDRFormRecordGUID,DDRUpdateAction,DDREditDate,DDREditUser)";
                sInsert = sInsert + " VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
                oValues = new List<object> { sPackageGuid, sParentFormGuid, sParamGuid, sFormRecoridGuid, sRecordID, sUpdateAction, DateTimeFormated(DateTime.Now.ToString()), sEditUser };

            }
            try
            {
                OleDbCommand cmd2 = new OleDbCommand(sInsert, _cn);
                foreach (object oValue in oValues)
                {
                    // Every parameter is sent as VarWChar text, so SQL Server converts the guid,
                    // date and number strings to the column types.
                    cmd2.Parameters.Add("?", OleDbType.VarWChar).Value = oValue;
                }
                cmd2.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SQlStatmentsFile("Statement: " + sInsert +Environment.NewLine+ "Error: " + ex.Message +Environment.NewLine);
            }
        }
        

        /// <summary>
        /// Maps 0 to U (update), 1 to A (add) and 2 to D (delete); any other number also gives U.
        /// </summary>
        private string UpdateAction(int iUpdate)
        {
            if (iUpdate == 0)
            { return "U"; }//update
            else if (iUpdate == 1)
            {
                return "A";
            }
            else if (iUpdate == 2)
            {
                return "D";

            }
            return "U";

        }
        /// <summary>
        /// True when the form column for this parameter is flagged as a coordinate. Any error is
        /// logged and counts as false.
        /// </summary>
        private bool CheckIsValueCoordinate(string sFormGuid, string sParamterGuid)
        {
            string CheckValueIsCoords = "SELECT * FROM [dbo].[mgisFormColumnDefns] WHERE DCDParameterGUID=? AND DCDParentFormGUID = ? AND DCDValueIsCoordinate = 1";

            try
            {
                OleDbCommand cmd2 = new OleDbCommand(CheckValueIsCoords, _cn);
                cmd2.Parameters.AddWithValue("?", sParamterGuid);
                cmd2.Parameters.AddWithValue("?", sFormGuid);
                OleDbDataReader dr2 = cmd2.ExecuteReader();
                if (dr2.HasRows)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                SQlStatmentsFile("Statement: " + CheckValueIsCoords + Environment.NewLine + "Error: " + ex.Message + Environment.NewLine);
                return false;
            }
        }
        /// <summary>
        /// Picks the DDRValue column for a field. A coordinate column comes first; otherwise the
        /// field's entry is looked up in the form's .JSN written by BuildForm, and the first line
        /// with that FieldName is used. Text with length 999 and photos use TextLong, lists with
        /// '|' entries use Int and other lists Text, numbers ask CheckNumericType, and Date/Time
        /// uses Date. A field not found gives "", and an unknown type is returned as it is written.
        /// The .JSN must exist in the Forms folder, because ReadAllLines throws otherwise.
        /// </summary>
        private string FindFieldType(string sCLASS, string sFieldName, string sFormGuid, string sParamterGuid)
        {
            string[] allLines;
            string sDataReturnType = "";
            string sTextLength = "";
            string sListIntergerCheck= "";

            if (CheckIsValueCoordinate(sFormGuid, sParamterGuid))
            {
                return "DDRValueCoordinate";
            }

            string checkFile = (GetMyDaldarixFormsFolder() + "\\" + sCLASS + ".JSN");
            allLines = System.IO.File.ReadAllLines(checkFile);
            foreach (string s in allLines)
            {
                if ((ExtractJSONfield("FieldName", s) == sFieldName))
                {
                    sTextLength = ExtractJSONfield("FieldLength", s);
                    sListIntergerCheck = ExtractJSONfield("ListEntries", s);
                    sDataReturnType = ExtractJSONfield("FieldType", s);                 
                }
                if(sDataReturnType!="")
                {
                    break;
                }
            }

            switch (sDataReturnType.ToUpper())
            {
                case "TEXT":
                    sDataReturnType = "DDRValueText";
                    if (sTextLength == "999")
                    {
                        sDataReturnType = "DDRValueTextLong";
                    }
                break;
                case "PHOTO":
                    sDataReturnType = "DDRValueTextLong";
                    break;
                case "LIST":
                    sDataReturnType = "DDRValueText";
                    //if list is number, return int
                    if(sListIntergerCheck.Contains('|'))
                    {
                        sDataReturnType = "DDRValueInt";
                    }
                    break;
                case "NUMERIC":
                    sDataReturnType = CheckNumericType(sParamterGuid);
                    break;
                case "DATE/TIME":
                    sDataReturnType = "DDRValueDate";
                    break;
            }
            return sDataReturnType;

        }

        /// <summary>
        /// Float, Double and Decimal parameters map to DDRValueDbl. Integer, any other type, no row
        /// or a query error map to DDRValueInt.
        /// </summary>
        private string CheckNumericType(string sParamGuid)
        {
            string sql = "SELECT [DCDParameterDataType] FROM [dbo].[mgisFormColumnDefns] WHERE DCDParameterGUID=?";
            string sDataType = "";
            try
            {
                OleDbCommand cmd = new OleDbCommand(sql, _cn);
                cmd.Parameters.AddWithValue("?", sParamGuid);
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    sDataType = dr["DCDParameterDataType"].ToString();
                }
                dr.Close();
                switch (sDataType)
                {
                    case "Float":
                        return "DDRValueDbl";
                    case "Double":
                        return "DDRValueDbl";
                    case "Decimal":
                        return "DDRValueDbl";
                    case "Integer":
                        return "DDRValueInt";

                }

            }
            catch (Exception)
            {
                return "DDRValueInt";
            }
            return "DDRValueInt";
        }
        /// <summary>
        /// Converts a date string parsed with the current culture into yyyy-MM-ddTHH:mm:ss, for
        /// example a time of 2:27:17 PM becomes ...T14:27:17. Empty input gives "", and text that
        /// Convert.ToDateTime cannot parse throws.
        /// </summary>
        private string DateTimeFormated(string sDate)
        {
            if (sDate != "")
            {
                DateTime DateToChangeFormat = Convert.ToDateTime(sDate);
                string FormatStyle = "yyyy-MM-ddTHH:mm:ss";
                return DateToChangeFormat.ToString(FormatStyle);
            }
            else
                return "";
        }

        /// <summary>
        /// Returns the first original line with the same _FOID, or "" when there is none. An empty
        /// FOID would match the header line, but ProcessSingleFile only uses the result when the
        /// FOID is not empty.
        /// </summary>
        private string FindOrignialLine(string[] sOriginalLines, string sFoidToFind)
        {
            foreach (string oline in sOriginalLines)
            {
                string sOBfoid = ExtractJSONfield("_FOID", oline);
                if (sOBfoid == sFoidToFind)
                {
                    return oline;
                }
            }
            return "";
        }
        /// <summary>
        /// Lists the names of a name:"value" line in order. Each name runs from the current start
        /// to the next colon, and the next name begins after the following `",`; for example
        /// `{_FOID:"a",X:"1"}` gives _FOID and X. The last pair ends in `"}`, so the search for
        /// `",` fails there and the loop stops. Colons inside a value do not matter, because the
        /// colon search always starts at a name.
        /// </summary>
        public static List<string> ExtractJSONFieldNames(string sJSON)
        {
            List<string> FieldName = new List<string>();
            //INSERT
            //{"_FOID":"","AssetItemID":"","AssetIdentifier":"001","AssetClass":"Advertising Sign","AssetSubClass":"N/A","RsrcCompID":"44C5B5F3-6C17-4DA8-BF5E-BAB8CF59B0A3","AssetLocation":"Back","Height_m":"3","Width_m":"5","Depth_m":"","Area_m2":"15","Perimeter_m":"","Volume_m3":"","LMMCode":"","_GEOM":"POINT (175.71445309 -37.89409347 0.00000000)"},
            //OTHERS
            //{"_FOID":"462BB878-46C4-454C-9A54-815970C7AAFD","_STYLE":"65280,8,1","_CLASS":"Advertising Sign","_EDITTED":"5/Sep/2016 14:27:17","AssetIdentifier":"001","AssetClass":"Advertising Sign","AssetSubClass":"N/A","RsrcCompID":"44C5B5F3-6C17-4DA8-BF5E-BAB8CF59B0A3","AssetLocation":"Back","Height_m":"3","Width_m":"5","Area_m2":"15","LMMCode":"","_GEOM":"POINT (175.714453090000 -37.894093470000)"},

            int iStartPos = 0;
            if (sJSON.StartsWith("{")) iStartPos = 1;

            while (true)
            {
                int colonpos = sJSON.IndexOf(":", iStartPos); //position of colon
                if (colonpos == -1)
                    break;
                string sFieldName = sJSON.Substring(iStartPos, colonpos - iStartPos);
                FieldName.Add(sFieldName);

                iStartPos = sJSON.IndexOf("\",", colonpos);
                if (iStartPos == -1)
                    break;
                iStartPos = iStartPos + 2;
            }


            return FieldName;
        }

        private void Form1_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs once: the timer is stopped first so a long job is not started again by the next
        /// tick. The log folder is created under the company-less folder, because no settings are
        /// loaded yet. The first argument selects the job by a case-sensitive .JFL or .TXT check;
        /// with no argument the hidden form stays open.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;

            _sLogFilePath = GetMyDaldarixFolder() + "\\Logs";
            System.IO.Directory.CreateDirectory(_sLogFilePath);

            AddLog("AppStarted");
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                string sCheck = args[1];
                AddLog("Action" + sCheck);
                lblAutoRun.Text = sCheck;
                if (sCheck.Contains(".JFL"))
                {
                    lblAutoRun.Text = sCheck;
                    AddLog("Processing "+sCheck);
                    ProcessJFL(sCheck);
                }
                else if (sCheck.Contains(".TXT"))
                {
                    // Kept so that BuildJFL can write this path into each JFL header as DBSettings
                    // for a later import.
                    _settingsFile = sCheck;

                    AddLog("AssignCheckProcessing " + sCheck);
                    InitaliseSettings(sCheck);
                    lblAutoRun.Text = "Checking for Assigments";
                    CheckForAssigments();
                }
                Close();
            }
        }
    }
}
