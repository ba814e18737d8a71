/*
 * Static helpers for a Windows Forms tool. Settings live in a plain text file where each line
 * reads KEY:"value",; SetSetting writes those lines and GetSetting reads them back through
 * ExtractJSONfield, and the window-position pair shares "WINDOW-" plus the form name as its key.
 * File helpers report success as a bool by checking afterwards whether the file exists. Folder
 * lookup chains from the executable's folder to a redirect file, My Documents and an overlay
 * setting. Parsers turn bad input into 0, and geometry helpers work with bearings measured
 * clockwise from north in radians.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace pelrito
{
    internal class pelritoUtils
    {
        //*********************************************************
        //    daldaRix settings functions
        //*********************************************************


        public static void SetSetting(string strSetting, string sVal, string strSettingFile)
        {
            // "ADCPATH" ,"\\Documents\\daldaRix\\OS Data\\kss720.adc"
            string strSettingText = "";
            // With no settings file the text stays empty, so the new entry becomes the file's only
            // line.
            if (File.Exists(strSettingFile))
            {
                strSettingText = File.ReadAllText(strSettingFile);
            }

            // The colon makes a key such as "ADC" fail to match an entry written as "ADCPATH:",
            // because the search needs the colon right after the key.
            strSetting = strSetting + ":";

            // The key is looked for at the start of a line, so a key that ends another key's name
            // finds its own entry.
            int iindx = (Environment.NewLine + strSettingText).IndexOf(Environment.NewLine + strSetting);
            if (iindx > -1)
            {
                // The old entry is cut from its key up to and including the line break that ends
                // it, so the fresh copy appended below replaces it rather than duplicating it.
                int iCrLf = strSettingText.IndexOf(Environment.NewLine, iindx + 1);
                if (iCrLf > -1)
                    strSettingText = strSettingText.Substring(0, iindx) + strSettingText.Substring(iCrLf + Environment.NewLine.Length);
            }

            // Trailing line breaks are trimmed so exactly one line break separates the old text
            // from the new entry. With empty text the file ends up as a line break, then
            // ADCPATH:"x", then a line break.
            strSettingText = strSettingText.TrimEnd(new char[] { '\r', '\n' });
            // The quotes around the value are what ExtractJSONfield uses to find where the value
            // starts and ends, so a value must not contain a quote. For example, WINDOW-Main with
            // value 120,45 is written as WINDOW-Main:"120,45",.
            strSettingText = strSettingText + Environment.NewLine + strSetting + "\"" + sVal + "\"," + Environment.NewLine;
            // The whole file is rewritten on each call.
            File.WriteAllText(strSettingFile, strSettingText);
        }

        public static void SaveWindowLocation(Form f, string sConfig)
        {
            // The key is built from the form's Name, so two forms with the same Name share one
            // stored position.
            string strSetting = f.Name;

            // This stores Left and Top joined by a comma, for example 120,45, which
            // RestoreWindowLocation splits on that comma.
            string strVal = f.Left + "," + f.Top;
            SetSetting("WINDOW-" + strSetting, strVal, sConfig);
        }

        public static bool MoveFile(string sFile, string sMoveToFolder)
        {
            // A missing source file counts as success because there is nothing to move.
            if (!File.Exists(sFile))
                return true;

            // CreateDirectory builds every missing folder on the path and does nothing if the
            // folder already exists.
            Directory.CreateDirectory(sMoveToFolder);
            // create destination file name
            string sTarget = sMoveToFolder + "\\" + Path.GetFileName(sFile);
            if (File.Exists(sTarget))
            {
                // An existing target is deleted first because File.Move will not overwrite a file.
                // Exceptions from Delete or Move are not caught here and reach the caller.
                File.Delete(sTarget);
                if (File.Exists(sTarget))
                    return false;
            }

            File.Move(sFile, sTarget);
            // Success is judged by whether the target exists after the move.
            if (!File.Exists(sTarget))
                return false;

            return true;
        }
        //--------------------------

        public static bool RestoreWindowLocation(Form f, string sConfig)
        {
            string strSetting = f.Name;

            // GetSetting returns an empty string when the file or key is missing, so the comma
            // check below fails and the form keeps its default placement.
            string strVal = GetSetting("WINDOW-" + strSetting, sConfig);
            if (strVal.Contains(",") == false)
                return false;

            // A value of 120,45 gives the parts 120 and 45, and any part that does not parse
            // becomes 0 through ToInt.
            string[] sLR = strVal.Split(new char[] { ',' });
            // Manual start position is needed for Left and Top to take effect when the form is
            // first shown, so this method must run before the form is displayed.
            f.StartPosition = FormStartPosition.Manual;
            f.Left = ToInt(sLR[0]);
            f.Top = ToInt(sLR[1]);

            return true;
        }


        //-----------------------------------

        public static DialogResult ShowInputDialog(ref string input, string sPrompt)
        {
            // The buttons are placed from this width. With a width of 400, OK sits at x 240 and
            // Cancel at x 320; each is 75 wide, which leaves 5 pixel gaps.
            System.Drawing.Size size = new System.Drawing.Size(400, 70);
            Form inputBox = new Form();
            inputBox.TopMost = true;

            inputBox.FormBorderStyle = FormBorderStyle.FixedDialog;
            inputBox.ClientSize = size;
            inputBox.Text = sPrompt;
            inputBox.BackColor = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);

            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            textBox.Size = new System.Drawing.Size(size.Width - 10, 23);
            textBox.Location = new System.Drawing.Point(5, 5);
            textBox.Text = input;
            inputBox.Controls.Add(textBox);

            System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Name = "okButton";
            okButton.FlatStyle = FlatStyle.Flat;
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.Text = "&OK";
            okButton.Location = new System.Drawing.Point(size.Width - 80 - 80, 39);
            inputBox.Controls.Add(okButton);

            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.FlatStyle = FlatStyle.Flat;
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.Text = "&Cancel";
            cancelButton.Location = new System.Drawing.Point(size.Width - 80, 39);
            inputBox.Controls.Add(cancelButton);

            // These let Enter close the dialog with OK and Escape close it with Cancel.
            inputBox.AcceptButton = okButton;
            inputBox.CancelButton = cancelButton;


            // ShowDialog blocks until a button with a DialogResult is pressed or the window is
            // closed.
            DialogResult result = inputBox.ShowDialog();
            // The typed text is copied back even when the user cancels, so callers must check the
            // result before using it.
            input = textBox.Text;
            inputBox.Dispose();
            return result;
        }


        //---------------

        //-------------------------------------------------------------------------------------------------------
        public static double asRads(double dDegs)
        {
            // convert decimal degrees into radians
            return dDegs / 57.2957795130823209;
        }

        /// <summary>
        /// The constant is degrees per radian (180/π). A value is shifted by at most one 360 step,
        /// so exactly 360 stays 360. For example, -0.5 rad gives -28.65°, which becomes 331.35°.
        /// </summary>
        public static double asDegs(double dRads)
        {
            // convert radians into decimal degress
            double dDegs = dRads * 57.2957795130823209;
            if (dDegs > 360.0)
                dDegs -= 360.0;
            if (dDegs < 0.0)
                dDegs += 360;

            return dDegs;
        }

        /// <summary>
        /// A mutable 3D point with public fields, filled from numbers or from comma-separated text.
        /// </summary>
        public class dPT3d
        {
            public double X;
            public double Y;
            public double Z;
            public dPT3d(double dx, double dy, double dz)
            // constructor taking 3 doubles as arguments
            {
                X = dx;
                Y = dy;
                Z = dz;
            }

            /// <summary>
            /// Any missing component stays 0, so "12.3, 45.6" gives Z = 0. The number conversion
            /// accepts the spaces after the commas, and an empty string gives the origin.
            /// </summary>
            public dPT3d(string sXYZ)
            // constructor taking string in sExcel, like 12.3, 45.6, 323.44 as arguments
            // unpack into numbers so I can just hand around dPT3ds
            {
                X = 0;
                Y = 0;
                Z = 0;
                if (sXYZ.Length > 0)
                {
                    string[] sVals = sXYZ.Split(new char[] { ',' });
                    if (sVals.Length > 0)
                        X = ToDouble(sVals[0]);

                    if (sVals.Length > 1)
                        Y = ToDouble(sVals[1]);

                    if (sVals.Length > 2)
                        Z = ToDouble(sVals[2]);
                }
            }

        }





        /// <summary>
        /// Each name is the text from the scan position up to the next colon, and the scan then
        /// jumps two characters past the next quote-comma pair. For {"a":"1","b":"2"} the result is
        /// "a" and "b" with their quotes kept. No further quote-comma pair after the last colon
        /// ends the loop.
        /// </summary>
        public static System.Collections.Generic.List<string> ExtractJSONFieldNames(string sJSON)
        {
            System.Collections.Generic.List<string> namelist = new System.Collections.Generic.List<string>();
            int iNextFieldName = 0;
            if (sJSON.StartsWith("{"))
                iNextFieldName = 1;

            while (true)
            {
                int colIndex = sJSON.IndexOf(":", iNextFieldName);
                if (colIndex == -1)
                {
                    // When no colon is left, the scan ends.
                    break;
                }
                string fieldname = sJSON.Substring(iNextFieldName, colIndex - iNextFieldName);

                namelist.Add(fieldname);

                // Values are expected to be quoted strings followed by a comma, because this pair
                // is what marks the start of the next name.
                iNextFieldName = sJSON.IndexOf("\",", colIndex);
                if (iNextFieldName == -1)
                {
                    break;
                }
                iNextFieldName += 2;
            }
            return namelist;
        }


        public static string getAppPath()    
        {
            // This takes the folder of the executing assembly's first module.
            string s = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            // The trailing backslash is removed so callers can add "\\name", as
            // GetMyDaldarixFolder does.
            s = s.TrimEnd(new char[] { '\\' });
            return s;
        }

        public static string ReadCompleteFile(string sFile)
        {
            string strData = "";

            // A missing file gives an empty string instead of an exception.
            if (!File.Exists(sFile))
                return strData;

            StreamReader sr = new StreamReader(sFile);
            strData = sr.ReadToEnd();
            sr.Close();

            return strData;
        }


        public static string ExtractJSONfield(string sField, string sJSON)
        {
            // An empty key always yields an empty string.
            if (sField == "")
            {
                return "";
            }
            sField = "," + sField + ":";
            // Line breaks are removed and a comma is put in front so every key, the first one
            // included, is preceded by a comma. For example, the text A:"1", then a line break,
            // then B:"2", becomes ,A:"1",B:"2",.
            sJSON = "," + sJSON.Replace(Environment.NewLine, "").Trim(new char[] { '{' });
            int iStartIndx = sJSON.IndexOf(sField);

            if (iStartIndx == -1)
                iStartIndx = sJSON.ToLower().IndexOf(sField.ToLower());

            if (iStartIndx == -1)
            {
                return "";
            }
            // The index now points just past the colon, where the opening quote is expected.
            iStartIndx += sField.Length;
            // The closing quote is searched for starting after the opening quote.
            int iEndIndx = sJSON.IndexOf("\"", iStartIndx + 1);
            if (iEndIndx == -1)
            {
                return "";
            }

            // In ,A:"1",B:"2", the key ,B: sits at 6, so the index moves to 9, the opening quote.
            // The closing quote is found at 11, so Substring(10, 1) gives "2".
            string strVal = sJSON.Substring(iStartIndx + 1, iEndIndx - iStartIndx - 1);
            return strVal;
        }

        public static string GetSetting(string strSetting, string strSettingFile)
        {
            // A missing settings file reads as an empty value, just like a missing key.
            if (!File.Exists(strSettingFile))
            {
                return "";
            }

            StreamReader sr = new StreamReader(strSettingFile);
            string strFileContents = sr.ReadToEnd();
            sr.Close();

            return ExtractJSONfield(strSetting, strFileContents);
        }



        //--------------------

        public static bool DeleteFile(string sTarget)
        {
            // delete the target if it exists
            if (!File.Exists(sTarget))
            {
                // A file that is already absent counts as deleted.
                return true;
            }
            // Delete errors are swallowed; the result is decided by the existence check below.
            try
            {
                File.Delete(sTarget);
            }
            catch { }
            if (File.Exists(sTarget))
            {
                return false;
            }
            return true;
        }


        //-------------------

        public static bool DeleteFiles(string sFolder, string sWild)
        {
            // delete multiple files in a folder
            bool bResult = true;

            if (!Directory.Exists(sFolder))
            {
                return true;
            }

            // Only files directly in the folder that match the wildcard, such as *.tmp, are taken,
            // not those in subfolders.
            string[] saDel = Directory.GetFiles(sFolder, sWild);
            foreach (string sFile in saDel)
            {
                // Deletion carries on after a failure, and one failure is enough to make the whole
                // call return false.
                if (DeleteFile(sFile) == false)
                {
                    bResult = false;
                }
            }
            return bResult;
        }




        //---------------------------------

        public static bool isPC()
        {
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            // Only Windows CE counts as not a PC; every other platform returns true.
            if (osInfo.Platform == System.PlatformID.WinCE)
            {
                return false;
            }
            return true;
        }

        //-------------------
        public static string GetMyDocsFolder()
        {
            string sMyDocs = "";
            try
            {
                // Personal is the user's My Documents folder, and any exception gives an empty
                // string.
                sMyDocs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
           }
            catch
            {
                sMyDocs = "";
            }
            return sMyDocs;
        }

        //--------------------------
        public static string GetMyDaldarixFolder()
        {
            //--------------
            // first look for a redirection file in the exe folder
            //
            // on PC path to \daldaRix folder should be on first line of the text file called Redirect.txt
            // on a PDA a \RunFromSD.mrk file makes it run from
            //       a memory card

            if (isPC() == true)
            {
                // Redirect.txt sits beside the executable and holds the data folder path.
                string sRD = getAppPath() + "\\Redirect.txt";
                if (File.Exists(sRD))
                {
                    // get the contents
                    string s = ReadCompleteFile(sRD);
                    // remove the newlines
                    s = s.Replace(Environment.NewLine, "");
                    // if pointing to a valid directory ...
                    if (Directory.Exists(s) == true)
                    {
                        // ... use that path as the override
                        return s;
                    }
                }
            }
            else
            {
                // On Windows CE, a marker file at the root switches the folder to the storage card
                // path.
                if (File.Exists("\\RunFromSD.mrk"))
                {
                    return "\\Storage Card\\My Documents\\DaldaRix";
                }
            }
            // If My Documents cannot be found this becomes "\\Daldarix" on the current drive.
            return GetMyDocsFolder() + "\\Daldarix";
        }

        //-----------

        public static string GetOSFolder()
        {
            // PIE OS Data can be in a Daldarix/OS Data folder in My Docs
            // or found from the ALTERNATIVEFOLDER key in a K-Overlay.txt file
            string sOSD = GetMyDaldarixFolder() + "\\OS Data";
            // The lookup order is the OS Data folder, then the ALTERNATIVEFOLDER setting in
            // K-Overlay.txt, then the default path.
            if (Directory.Exists(sOSD))
                return sOSD;

            string sOvlFolder = GetSetting("ALTERNATIVEFOLDER", GetMyDaldarixFolder() + "\\K-Overlay.txt");
            if (Directory.Exists(sOvlFolder))
                return sOvlFolder;

            // The default path is returned even if it does not exist, so callers always get a
            // path.
            return sOSD;

        }

        /// <summary>
        /// An empty string, null or unparseable text all give 0, so a bad value cannot be told
        /// apart from a real 0. Parsing uses the current culture.
        /// </summary>
        public static double ToDouble(string sVal)
        {
            double dVal = 0;
            try
            {
                if (sVal == "")
                {
                    return 0;
                }
                dVal = Convert.ToDouble(sVal);
            }
            catch { }
            return dVal;
        }
        //----------------
        public static float ToFloat(string sVal)
        {
            float fVal = 0;
            try
            {
                if (sVal == "")
                {
                    return 0;
                }
                fVal = Convert.ToSingle(sVal);
            }
            catch { }
            return fVal;
        }
        //-----------------
        public static int ToInt(string sVal)
        {
            // Text with a fraction, such as 12.5, or a value out of range gives 0 because the
            // conversion throws and the error is swallowed.
            int iVal = 0;
            try
            {
                if (sVal == "")
                {
                    return 0;
                }
                iVal = Convert.ToInt32(sVal);
            }
            catch { }
            return iVal;
        }
        //-----------------

        public static void BrgDistCalc2D(double e1, double n1, double radha, double hdist, ref double nE, ref double nN)
        {

            // note that n is called nE here becauase it may be mixed Station or E coordinate
            nE = e1 + (Math.Sin(radha) * hdist);
            // The bearing runs clockwise from north, so sin gives the east offset and cos the
            // north offset. For example, π/2 with a distance of 10 moves 10 east, and north stays
            // the same except for rounding.
            nN = n1 + (Math.Cos(radha) * hdist);
        }
        //-----------------

        public static void BrgDistCalc3D(double e1, double n1, double z1, double radha, double radVa, double sd, ref double nE, ref double nN, ref double nZ)
        {

            // note that n is called nE here becauase it may be mixed Station or E coordinate
            double tDist = sd*Math.Sin(radVa);
            // The vertical angle is measured from straight up: sin gives the horizontal part and
            // cos the height change. For a distance of 10 at π/3, that is a horizontal 8.66 and a
            // rise of 5.
            nE = e1 + (Math.Sin(radha) * tDist);
            nN = n1 + (Math.Cos(radha) * tDist);
            double osdist = sd * Math.Cos(radVa);
            nZ = z1 + osdist;
        }
        //-----------------
        public static double GetDist(double x1, double y1, double x2, double y2)
        {
            //calculates horizontal distance between co-ordinates
            double x = x1 - x2;
            double y = y1 - y2;
            // For example, (0,0) to (3,4) gives 5.
            return Math.Sqrt(x * x + y * y);
        }
        //-----------------
        public static double GetDist3d(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            //calculates 3d distance between co-ordinates
            double x = x1 - x2;
            double y = y1 - y2;
            double z = z1 - z2;
            // This adds the height difference to the horizontal formula; for example, (0,0,0) to
            // (1,2,2) gives 3.
            return Math.Sqrt(x * x + y * y + z * z);
        }
        //-----------------
        public static bool StartNewApp(string strEXE, string strArg, bool bCheckexists, bool bWait)
        {
            // The existence check runs only when asked for.
            if (bCheckexists)
            {
                if (!File.Exists(strEXE))
                {
                    return false;
                }
            }
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

            psi.FileName = strEXE;
            psi.Arguments = strArg;
            // The working directory is the executable's own folder.
            psi.WorkingDirectory = Path.GetDirectoryName(strEXE);

            try
            {
                // Disposing releases the process handle but leaves the started process running.
                using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(psi))
                {
                    if (bWait)
                    {
                        // Waiting blocks the calling thread, including a UI thread, until the
                        // program exits.
                        process.WaitForExit();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure to start gives false.
                return false;
            }
            return true;
        }
        //----------------
        public static double GetBearing(double x1, double y1, double x2, double y2)
        {
            /*
             * Calculates bearing between 2 coordinates
             * 
             * E1|DE|
             * 
             * NorthZero   EastNinety
             * |           |
             * |dN         |
             * |           |
             * 
             * WestOneEighty  SouthTwoSeventy
             * 
             * functions returns bearings in RADIANS
             * returns 0 if points are the same
             * elevation is not included!
             */
            double dDE = x2 - x1;
            double dDN = y2 - y1;

            try
            {
                // Points on the same north line, and below that on the same east line, return
                // exact multiples of π/2 without calling Atan.
                if (dDE == 0.0)
                {
                    if (dDN == 0.0)
                    {
                        return 0.0;   // points the same!
                    }
                    if (dDN > 0.0)
                    {
                        return 0.0;     // due North towards possitive N
                    }

                    if (dDN < 0.0)
                    {
                        return Math.PI; // due South towards negative N
                    }


                }

                if (dDN == 0.0)
                {
                    if (dDE > 0.0)
                    {
                        return Math.PI / 2;       // due East towards possitive E
                    }
                    if (dDE < 0.0)
                    {
                        return (Math.PI / 2) * 3; // due West towards negative E
                    }
                }


                // General solution follows

                double dBearRadians = Math.Abs(Math.Atan(dDE / dDN)); // always gets first quadrant when abs applied!



                // For example, dDE = 1 and dDN = -1 gives π/4 from Atan, which becomes π - π/4 =
                // 3π/4, or 135°.
                if (dDE > 0.0)  // in first or 2nd quadrants
                {
                    if (dDN < 0.0)
                    {
                        dBearRadians = Math.PI - dBearRadians; // second quadant
                    }
                    // else if dDN>0 in first quadrant

                }

                // For example, dDE = -1 and dDN = 1 gives 2π - π/4 = 7π/4, or 315°; both negative
                // gives π + π/4.
                if (dDE < 0.0) // in third or fourth quadrants
                {
                    if (dDN < 0.0)
                    {
                        dBearRadians = Math.PI + dBearRadians; // 3rd quadrant
                    }
                    if (dDN > 0.0)
                    {
                        dBearRadians = (Math.PI * 2) - dBearRadians; //quadrant 4

                    }
                }

                return dBearRadians;
            }
            catch
            {
                // An exception gives 0, the same value as for identical points.
                return 0.0;
            }
        }

        //---------------------------

        public static bool CopyFile(string sSource, string sTarget)
        {
            try
            {
                // An existing target is overwritten, and any exception gives false.
                File.Copy(sSource, sTarget, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }

}
