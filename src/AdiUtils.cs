/*
 * Wraps a native ADI communicator library and an ADI object layer. Together they read the database
 * time, set security status, raise a notification, and delete, write, read and list named
 * private-data sections. They also enumerate primary keys and trace sidetrack runs back through
 * parent wells. The public helpers that take a server string build their own communicator or AdiDB
 * connection, do one piece of work and release it before returning, so no state is shared between
 * calls. Native calls need a handle from AdiCommConstruct first and AdiCommDestruct last. Helpers
 * that take an AdiDB work on the caller's connection and leave it open.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Quabetro.INSITE.ClassAdi;

namespace Elneto.Utilities
{
    /// <summary>
    /// Holds only static members and no fields, so every call stands alone; the native entry points
    /// and the managed helpers that wrap them both live here.
    /// </summary>
    public static class AdiUtils
    {
        /// <summary>
        /// Names the four primary-key parts. QueryPrimaryKeys takes four of these as the order of
        /// its nested loops, and GetKeyList, AssignPriKey and RemovePriKey switch on them to choose
        /// a query or a key field.
        /// </summary>
        public enum KeyType
        {
            Well = 0,
            Run,
            Record,
            Description
        }

        /// <summary>
        /// Callback that QueryPrimKeys invokes with each key array right after adding it to its
        /// result, so a caller can act on keys as they are found. The array starts as well, run,
        /// description, record, and is rearranged first when a custom order is given.
        /// </summary>
        public delegate void UsePrimaryKey(string[] primKey);

        #region Adi Utilities

        //------------------------------------
        //
        //  Constants and Enums
        //
        //------------------------------------

        #region Constants and Enums

        private const string ADI1195 = "adi1195.dll";

        /// <summary>
        /// Event codes passed as plain ints to AdiCommGenerateNotificationEvent; within this class
        /// only ADI_CNE_UNIT_SET is sent, through NotifyUnitSetChanged.
        /// </summary>
        public enum NotificationOption
        {
            ADI_CNE_UNIT_SET = 1,
            ADI_CNE_DRILL_MODEL = 2,
            ADI_CNE_WELL = 3,
            ADI_CNE_RUN = 4,
            ADI_CNE_SIDE_TRACK = 5,
            ADI_CNE_SURVEY_DESC = 6,
            ADI_CNE_MODE_CHANGE = 7,
            ADI_CNE_LITH_DESC = 8,
            ADI_CNE_FORM_DESC = 9,
            ADI_CNE_WELL_KILL = 10,
            ADI_CNE_WELL_PATH = 11,
            ADI_CNE_CREATE_WELL = 12,
        }

        #endregion

        //------------------------------------
        //
        //  Public Static Methods
        //
        //------------------------------------

        #region Public Static Methods

        #region AdiDB Functions

        /// <summary>
        /// ADI - Construct a new ADI Communicator DLL instance
        /// This is a requirement for these functions
        /// </summary>
        /// <param name="server">Server connection string</param>
        /// <returns>
        /// Returns: 0 - Adi - Error
        ///          Non Zero - Id of new instance
        /// </returns>
        [DllImport(ADI1195, EntryPoint = "_AdiCommConstruct@4", ExactSpelling = true)]
        public static extern int AdiCommConstruct(String server);

        /// <summary>
        /// ADI - Get ADI database time 
        /// This is a requirement for these functions
        /// </summary>
        /// <param name="adi"> Adi Client Communicator DLL instance returned from AdiCommConstruct  </param>
        /// <returns>
        /// Returns: 0 - Adi - Error
        ///          Non Zero - ADI Database Time 
        /// </returns>
        [DllImport(ADI1195, EntryPoint = "_AdiCommGetSystemTime@4", ExactSpelling = true)]
        public extern static uint AdiCommGetSystemTime(int adi);

        /// <summary>
        /// ADI - Destruct a ADI Communicator DLL instance
        /// Call during cleanup
        /// </summary>

        /// <param name="adi"> Adi Client Communicator DLL instance returned from AdiCommConstruct  </param>
        [DllImport(ADI1195, EntryPoint = "_AdiCommDestruct@4", ExactSpelling = true)]
        public static extern int AdiCommDestruct(int adi);
        #endregion

        #region Security
        /// <summary>
        /// ADI - Extended exec security function
        /// </summary>
        /// <param name="adi"> Adi Client Communicator DLL instance returned from AdiCommConstruct  </param>
        /// <param name="domain"> Client windows domain name </param>
        /// <param name="name"> Client windows login name </param>
        /// <param name="password"> Set to null for warehouse configuration </param>
        /// <param name="protocol"> 
        ///  0 - NONE 
        ///  1 - ORACLE
        ///  2 - NT
        /// </param>
        /// <returns>Returns - 0 Success, Other = Error</returns>
        [DllImport(ADI1195, EntryPoint = "_AdiExecSecuritySetStatusEx@20", ExactSpelling = true)]
        public extern static int AdiExecSecuritySetStatusEx(int adi,    //  Adi Client I.D.  (Must be constructed via: AdiCommConstruct)
                                                            String domain,//  Windows Domain
                                                            String name,//  Windows login name
                                                            String password,//  Oracle password (null if warehouse configured configuration) 
                                                            int protocol);  // 1 - Orcacle, 2 = NT
        //Warehouse Configuration call function AdiExecSecuritySetRegStatusEx
        [DllImport(ADI1195, EntryPoint = "_AdiExecSecuritySetRegStatusEx@8", ExactSpelling = true)]
        public extern static int AdiExecSecuritySetRegStatusEx(int adi,     // Adi Client I.D.  (Must be constructed via: AdiCommConstruct)
                                                               int protocol
        );
        #endregion

        [DllImport(ADI1195, EntryPoint = "_AdiCommGenerateNotificationEvent@8", ExactSpelling = true)]
        public extern static int AdiCommGenerateNotificationEvent(int adi, int notificationOption);


        /// <summary>
        /// Static method
        /// Attempts to connect to the INSITE database and reads the database time
        /// </summary>
        /// <param name="server">Database connection string</param>
        /// <returns>System time from database. Returns 0 if there was an error or the time from the database.</returns>
        public static double GetDatabaseTime(String server)
        {
            // Stays 0 when the communicator can't be built, so 0 is both the failure result and
            // the native call's own error value.
            uint systemTime = 0;
            int adi = AdiUtils.AdiCommConstruct(server);

            if (adi != 0)
            {
                systemTime = AdiUtils.AdiCommGetSystemTime(adi);
                // Every successful construct is paired with a destruct right after the single
                // read; the destruct's return value is ignored.
                AdiUtils.AdiCommDestruct(adi);
                adi = 0;
            }
            // The uint is widened to double, which holds every uint exactly, e.g. 4294967295
            // becomes 4294967295.0.
            return Convert.ToDouble(systemTime);
        }

        /// <summary>
        /// Builds a temporary communicator, applies the extended security status and tears the
        /// communicator down. It returns the native status, 0 on success, or -1 when the server
        /// could not be reached.
        /// </summary>
        public static int AdiExecSetSecurity(String server, String domain, String name, String password, int protocol)
        {
            int status = -1;

            int adi = AdiUtils.AdiCommConstruct(server);

            if (adi != 0)
            {
                // The credential strings go through default DllImport marshalling, so they reach
                // the native code as ANSI strings; the handle is destroyed right after this one
                // call.
                status = AdiUtils.AdiExecSecuritySetStatusEx(adi, domain, name, password, protocol);
                AdiUtils.AdiCommDestruct(adi);
                adi = 0;
            }
            return status;
        }

        public static bool NotifyUnitSetChanged(String server)
        {
            int adi = AdiUtils.AdiCommConstruct(server);
            // Starting at 0 means a failed construct makes the method return false.
            int status = 0;

            if (adi != 0)
            {
                status = AdiCommGenerateNotificationEvent(adi, (int)AdiUtils.NotificationOption.ADI_CNE_UNIT_SET);
                AdiUtils.AdiCommDestruct(adi);
                adi = 0;
            }

            // Any nonzero native status, of either sign, maps to true and 0 maps to false.
            if (status != 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// This is the warehouse-configuration form of AdiExecSetSecurity. No credentials are
        /// passed, only the protocol. As there, -1 means the server could not be reached.
        /// </summary>
        public static int AdiExecSetSecurityEx(String server, int protocol)
        {
            int status = -1;

            int adi = AdiUtils.AdiCommConstruct(server);


            if (adi != 0)
            {
                status = AdiUtils.AdiExecSecuritySetRegStatusEx(adi, protocol);
                AdiUtils.AdiCommDestruct(adi);
                adi = 0;
            }

            return status;

        }

        /// <summary>
        /// Convenience overload that fills the run part of the descriptor with the alias adiDB
        /// gives for run number 0, then hands everything to the full overload.
        /// </summary>
        public static List<String> ListOfDescriptorRecordsGiven(AdiDB adiDB,
                                                                String descriptorWell, 
                                                                String descriptorRecord,
                                                                String descriptorDescription,
                                                                bool bUseDescriptorWell)
        {
            return ListOfDescriptorRecordsGiven(adiDB,
                                                descriptorWell,
                                                adiDB.ConvertToRunAlias(0),
                                                descriptorRecord,
                                                descriptorDescription,
                                                bUseDescriptorWell);
        }

        /// <summary>
        /// This method attempts to list all enumerations of a record/description given the specified descriptor
        /// </summary>
        /// <param name="adiDB">A reference to the AdiDB object</param>
        /// <param name="descriptorWell">The well of the descriptor</param>
        /// <param name="descriptorRecord">The Record of the descriptor</param>
        /// <param name="descriptorDescription">The Description of the descriptor</param>
        /// <param name="bUseDescriptorWell">When true, only use the descriptorWell. Else individually find the well for the runs found using the descriptor</param>
        /// <returns>A list of enumerated records/descriptions that have the specified descriptor. The well for each of these may vary.</returns>
        public static List<String> ListOfDescriptorRecordsGiven(AdiDB adiDB,
                                                                String descriptorWell, 
                                                                String descriptorRun, 
                                                                String descriptorRecord,
                                                                String descriptorDescription,
                                                                bool bUseDescriptorWell)
        {
            // Collects record names in first-seen order with no repeats; stays empty if the
            // dataset can't be opened.
            List<String> RecordListOutput = new List<string>();

            // Dictionary where the key is Well. Value is a dictionary where the key is Run, value is list of Descriptions
            Dictionary<string, Dictionary<string, List<string>>> WellRunDescriptionList = new Dictionary<string, Dictionary<string, List<string>>>();

            // The four descriptor parts form the key that picks which dataset rows are read.
            AdiBasePrimaryKey basePrimKey = new AdiBasePrimaryKey(descriptorWell, descriptorRun, descriptorRecord, descriptorDescription);

            using (AdiDataSet dataSetT = new AdiDataSet(adiDB, basePrimKey, AdiRecord.OpenMode.READ, false, true, true))
            {
                // The order of these names fixes the column indexes read below: 0 is Well ID, 1 is
                // Run Number, 2 is Description.
                dataSetT.AddVariables(new string[] { "Well ID", "Run Number", "Description" });
                if (dataSetT.Open())
                {
                    dataSetT.SeekToBeginning();
                    while (dataSetT.Read())
                    {
                        String tempWell = descriptorWell;
                        String tempDesc = "";
                        // With bUseDescriptorWell set, every row is grouped under descriptorWell
                        // and the row's Well ID is never read. Otherwise the row's own Well ID
                        // replaces it, and a row whose Well ID can't be read is skipped entirely.
                        if (bUseDescriptorWell == true || (bUseDescriptorWell == false && dataSetT.GetValue(0, 0, ref tempWell)))
                        {
                            // The well entry is created before the run and description are read,
                            // so a row whose later reads fail still leaves an empty inner map,
                            // which adds nothing to the output.
                            if (!WellRunDescriptionList.ContainsKey(tempWell))
                            {
                                WellRunDescriptionList.Add(tempWell, new Dictionary<string, List<string>>());
                            }

                            int tempRunNumber = 0;
                            if ( dataSetT.GetValue(1, 0, ref tempRunNumber) && 
                                 dataSetT.GetValue(2, 0, ref tempDesc) )
                            {
                                // The run number becomes an alias string, so the inner map is
                                // keyed by the same string later passed to QueryRecordList.
                                String tempRun = adiDB.ConvertToRunAlias(tempRunNumber);

                                if (!WellRunDescriptionList[tempWell].ContainsKey(tempRun))
                                {
                                    WellRunDescriptionList[tempWell].Add(tempRun, new List<string>());
                                }

                                // Keeps each description once per well and run. E.g. three rows
                                // for well W1, run R, description D give one D entry and so only
                                // one record query later.
                                if (!WellRunDescriptionList[tempWell][tempRun].Contains(tempDesc))
                                {
                                    WellRunDescriptionList[tempWell][tempRun].Add(tempDesc);
                                }
                            }
                            
                        }
                    }

                    // Create the master output list that will contain all enumerations
                    // with the same record and description.
                    foreach (String descWell in WellRunDescriptionList.Keys)
                    {
                        foreach (String descRun in WellRunDescriptionList[descWell].Keys)
                        {
                            foreach (String descDesc in WellRunDescriptionList[descWell][descRun])
                            {
                                // One record-list query runs per distinct well, run and
                                // description triple; a null result counts as no records.
                                List<String> tempRecordList = adiDB.QueryRecordList(descWell, descRun, descDesc);

                                if (tempRecordList != null)
                                {
                                    foreach (String record in tempRecordList)
                                    {
                                        // The duplicate check is a linear scan, so a record
                                        // reached through several triples keeps only its first
                                        // position.
                                        if (!RecordListOutput.Contains(record))
                                        {
                                            RecordListOutput.Add(record);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The key is disposed inside the using block, before the dataset built from it is
                // disposed at the block's end.
                basePrimKey.Dispose();
            }

            return RecordListOutput;
        }

        /// <summary>
        /// This method attempts to queries and deletes private data using the ADI API's
        /// </summary>
        /// <param name="server">Server to login to</param>
        /// <param name="wellName">Well ID</param>
        /// <param name="runNumber">Run Number</param>
        /// <param name="record">INSITE Record to look at</param>
        /// <param name="description">INSITE Description to look at</param>
        /// <param name="privateDataSubString">Sub string to look for in private data section names</param>
        /// <returns>Returns true if no errors occurred or section did not exist, returns false if errors occurred.</returns>
        public static bool DeletePreviousPrivateData(string server, string wellName, int runNumber, string record, string description, string privateDataSubString)
        {
            // Starts true so that a dataset with no matching sections, or one that fails to open,
            // still yields true; only a failed delete turns it false.
            bool bRetVal = true;
            AdiDB adiDB = new AdiDB(0, true);
            try
            {
                adiDB.Initialize(server, false);
                // The result of Initialize is not checked; IsConnected alone decides whether any
                // work is done.
                if (adiDB.IsConnected())
                {
                    // Well and run are set on the connection, before the dataset is constructed
                    // from it; the dataset itself receives only record and description.
                    adiDB.Well = wellName;
                    adiDB.Run  = adiDB.ConvertToRunAlias(runNumber);

                    AdiDataSet prevDataSet = new AdiDataSet(adiDB, record, description, AdiRecord.OpenMode.WRITE);
                    prevDataSet.BagDataMode = true;

                    if (prevDataSet.Open())
                    {
                        AdiPrivateData privateData = new AdiPrivateData(prevDataSet);
                        List<String> sections = privateData.EnumSections();

                        int i = 0;
                        if (sections != null)
                        {
                            // In-place filter: i only moves past a kept name, because RemoveAt
                            // shifts the next name into slot i. E.g. [A_x, B, C_x] with substring
                            // _x: keep A_x (i=1), remove B so C_x moves into slot 1, keep it
                            // (i=2), stop with [A_x, C_x].
                            while (sections.Count > 0 && i < sections.Count)
                            {
                                // String.Contains here is an ordinal, case-sensitive test, and the
                                // substring may sit anywhere in the section name.
                                if (sections[i].Contains(privateDataSubString) == false)
                                {
                                    sections.RemoveAt(i);
                                }
                                else
                                {
                                    i++;
                                }
                            }

                            foreach (String section in sections)
                            {
                                // Every matching section is attempted even after a failure; one
                                // failure is enough to make the whole call return false.
                                if (!privateData.DeleteSection(section)) bRetVal = false;
                            }
                        }
                        // The private-data object is closed and disposed before its dataset, the
                        // reverse of creation order.
                        privateData.Close();
                        privateData.Dispose();
                    }
                    prevDataSet.Close();
                    prevDataSet.Dispose();
                    // Returning here still runs the finally block, so the connection is shut down
                    // on this path too.
                    return bRetVal;
                }

                // Reached only when the connection did not come up.
                return false;
            }
            catch (Exception)
            {
                // Any exception, from connecting to deleting, becomes false and the exception
                // itself is dropped.
                return false;
            }
            finally
            {   // disconnect ADI and dispose of object
                // Real-time mode is switched off before Shutdown, and Dispose comes last, on every
                // exit path.
                adiDB.RealTime = false;
                adiDB.Shutdown();
                adiDB.Dispose();
            }
        }

        /// <summary>
        /// Follows the same open, filter and delete steps as DeletePreviousPrivateData, but picks
        /// sections by two fixed name prefixes and only logs failed deletes.
        /// </summary>
        public static bool DeletePreviousXmlParameterData(string server, string wellName, int runNumber, string record, string description)
        {
            AdiDB adiDB = new AdiDB(0, true);
            try
            {
                adiDB.Initialize(server, false);
                if (adiDB.IsConnected())
                {
                    adiDB.Well = wellName;
                    adiDB.Run = adiDB.ConvertToRunAlias(runNumber);

                    AdiDataSet prevDataSet = new AdiDataSet(adiDB, record, description, AdiRecord.OpenMode.WRITE);
                    prevDataSet.BagDataMode = true;

                    // Open for editing
                    if (prevDataSet.Open())
                    {
                        AdiPrivateData privateData = new AdiPrivateData(prevDataSet);
                        List<String> sections = privateData.EnumSections();

                        int i = 0;
                        if (sections != null)
                        {
                            while (sections.Count > 0 && i < sections.Count)
                            {
                                // A section is kept when its name starts with either prefix;
                                // StartsWith(string) compares using the current culture.
                                if (sections[i].StartsWith("XML_ParameterReport") == false &&
                                    sections[i].StartsWith("XML Parameter Report") == false)
                                {
                                    sections.RemoveAt(i);
                                }
                                else
                                {
                                    i++;
                                }
                            }

                            foreach (String section in sections)
                            {
                                // A failed delete is logged as a warning and the loop goes on; it
                                // does not change the return value.
                                if (privateData.DeleteSection(section) == false)
                                {
                                    ProcessingLog.AlarmEventLog(
                                        "ParameterReport", 
                                        "Unable to delete private data label: " + section, 
                                        String.Empty, 
                                        ProcessingLog.EntryType.Warning,
                                        false,
                                        true,
                                        true);
                                }
                            }
                        }
                        privateData.Close();
                        privateData.Dispose();
                    }
                    prevDataSet.Close();
                    prevDataSet.Dispose();
                    
                    // True means only that the connection came up, whether or not the dataset
                    // opened or every delete succeeded.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as errors with their message and then fall through to the
                // final false.
                ProcessingLog.AlarmEventLog(
                    "ParameterReport", 
                    string.Format("Error serializing par report."), 
                    ex.Message, 
                    ProcessingLog.EntryType.Error,
                    false,
                    true,
                    true);
            }
            finally
            {   // disconnect ADI and dispose of object
                adiDB.RealTime = false;
                adiDB.Shutdown();
                adiDB.Dispose();
            }

            // Reached after a caught exception or when the connection never came up.
            return false;
        }

        public static bool WritePrivateDataUsingStream(MemoryStream stream, string server, string well, int run, string record, string description, string privateDataLabel)
        {
            // Run 0 is written under the well-based run; any other number becomes a zero-padded
            // four-digit string, e.g. 7 gives 0007 and 123 gives 0123, while 12345 keeps all five
            // digits.
            if (run == 0)
            {
                return WritePrivateDataUsingStream(stream, server, well, "Well Based", record, description, privateDataLabel);
            }
            else
            {
                return WritePrivateDataUsingStream(stream, server, well, run.ToString("0000"), record, description, privateDataLabel);
            }
        }

        public static bool WritePrivateDataUsingStream(MemoryStream stream, string server, string wellName, string runNumber, string record, string description, string privateDataLabel)
        {
            // Milliseconds given to the first Open attempt; when that attempt fails the dataset is
            // reopened once instead.
            const int WAIT_FOR_LINUX_MS = 2000;

            bool lRetVal = false;

            AdiDB adiDB = null; // ADI Database and application layer.
            AdiDataSet adiPri = null; // ADI Dataset for the data itself.
            AdiPrivateData adiData = null; // ADI Object for saving and retrieving the actual data.

            try
            {
                // Save the current dataset in ADI
                adiDB = new AdiDB();
                // Initialize's result is not checked; IsConnected gates the work.
                adiDB.Initialize(server);

                if (adiDB.IsConnected())
                {
                    // Here well and run are set on the dataset after it is built in private-write
                    // mode, not on the connection.
                    adiPri = new AdiDataSet(adiDB, record, description, AdiRecord.OpenMode.WRITEPRIV);
                    adiPri.Well = wellName;
                    adiPri.Run = runNumber;

                    if (adiPri.Open(WAIT_FOR_LINUX_MS) || adiPri.ReOpen())
                    {
                        adiData = new AdiPrivateData(adiPri);
                        // ToArray copies the whole buffer from offset 0 regardless of the stream's
                        // Position, and Length is cast to uint as the size. lRetVal becomes true
                        // only when the write reports success.
                        if (adiData.Write(privateDataLabel, stream.ToArray(), (uint)stream.Length, 0, true))
                        {
                            lRetVal = true;
                        }
                    }
                }
            }
            finally
            {
                // There is no catch, so an exception still passes through here, releasing the
                // private-data object, then the dataset, then the connection, before it reaches
                // the caller.
                if (adiData != null)
                {
                    adiData.Close(); adiData.Dispose(); adiData = null;
                }
                if (adiPri != null)
                {
                    adiPri.Close(); adiPri.Dispose(); adiPri = null;
                }
                if (adiDB != null)
                {
                    adiDB.Shutdown();
                    adiDB.Dispose(); adiDB = null;
                }
            }

            return lRetVal;
        }

        public static List<String> PopulatePrivateLabels(string server, string well, string run, string record, string description)
        {
            // Returned as an empty list when Initialize fails or the private-data object does not
            // open.
            List<String> returnList = new List<string>();

            AdiPrivateData oPrivateDataClass = null;
            AdiDB oAdiDB = null;
            AdiDataSet oDataSet = null;
            try
            {
                oAdiDB = new AdiDB();
                if (oAdiDB.Initialize(server))
                {
                    oAdiDB.Well = well;
                    oAdiDB.Run = run;

                    oDataSet = new AdiDataSet(oAdiDB, record, description, AdiRecord.OpenMode.READ, true);
                    // The private-data object is built over the dataset before bag mode, well and
                    // run are set and before the dataset is opened.
                    oPrivateDataClass = new AdiPrivateData(oDataSet);
                    oDataSet.BagDataMode = true;
                    oDataSet.Well = well;
                    oDataSet.Run = run;
                    // The dataset's Open result is ignored; whether labels are listed depends only
                    // on the private-data Open below.
                    oDataSet.Open();

                    if (oPrivateDataClass.Open(description))
                    {
                        // The enumerated list replaces the empty one as it comes back; the delete
                        // methods in this class check EnumSections results for null before using
                        // them.
                        returnList = oPrivateDataClass.EnumSections();
                    }
                }
            }
            finally
            {
                // Disposal runs in reverse creation order even when an exception escapes; with no
                // catch, that exception still reaches the caller.
                if (oPrivateDataClass != null)
                {
                    oPrivateDataClass.Dispose();
                }
                if (oDataSet != null)
                {
                    oDataSet.Dispose();
                }
                if (oAdiDB != null)
                {
                    oAdiDB.Dispose();
                }
            }
            return returnList;
        }

        public static byte[] ReadPrivateData(string server, string well, string run, string record, string description, string privateDataLabel)
        {
            byte[] byteArray = null;
            AdiPrivateData oPrivateDataClass = null;
            AdiDB oAdiDB = null; // ADI Database and application layer.
            AdiDataSet oDataSet = null; // ADI Dataset for the data itself.

            try
            {
                oAdiDB = new AdiDB();
                if (oAdiDB.Initialize(server))
                {
                    // READ and READPRIV are combined into one mode value for this dataset.
                    oDataSet = new AdiDataSet(oAdiDB, record, description, AdiRecord.OpenMode.READ | AdiRecord.OpenMode.READPRIV);
                    oDataSet.Well = well;
                    oDataSet.Run = run;
                    oDataSet.BagDataMode = true;
                    // Same open pattern as the writer: a 2000 ms Open, then one ReOpen if that
                    // fails.
                    if (oDataSet.Open(2000) || oDataSet.ReOpen())
                    {
                        oPrivateDataClass = new AdiPrivateData(oDataSet);
                        // The label is read through the two-pass overload below; byteArray stays
                        // null when initialization or opening fails.
                        byteArray = AdiUtils.ReadPrivateData(oPrivateDataClass, privateDataLabel);
                    }
                }
            }
            finally
            {
                if (oPrivateDataClass != null)
                {
                    oPrivateDataClass.Dispose();
                }
                if (oDataSet != null)
                {
                    oDataSet.Dispose();
                }
                if (oAdiDB != null)
                {
                    oAdiDB.Dispose();
                }
            }
            return byteArray;
        }


        public static byte[] ReadPrivateData(AdiPrivateData privateData, string label)
        {
            // Null is the result for a section with nothing to read and for any exception.
            byte[] rlb = null;
            try
            {
                byte[] lb1 = null;
                uint iSize = 0, iRead = 0;

                // The first pass gives no buffer and a size of 0, so only the iRead it reports is
                // used, to size the buffer for the second pass.
                privateData.Read(label, ref lb1, 0, 0, ref iSize, ref iRead);

                if (iRead>0)// Must be a valid size to read into
                {
                    // E.g. if the first pass reports 512, a 512-byte array is allocated and the
                    // second pass reads into it with 512 as the buffer size.
                    rlb = new byte[iRead];
                    privateData.Read(label, ref rlb, iRead, 0, ref iSize, ref iRead);
                }
                return rlb;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Queries the input ADI database connection for all the records that match the inputted record keys
        /// </summary>
        /// <param name="usePrimaryKey">An optional parameter delegate that will be used everytime a primary key is found to do something with each one. If null there is no delegate.</param>
        public static List<string[]> QueryPrimKeys(AdiDB adiDB, AdiUtils.UsePrimaryKey usePrimaryKey, int[] customOrder, List<String> recordsToQuery)
        {
            // One array is added per match, ordered by record and then by match; an empty
            // recordsToQuery gives an empty list.
            List<string[]> primKeys = new List<string[]>();

            foreach (String record in recordsToQuery)
            {
                // Only RecordName is set on this key before it is handed to QueryPKMatches.
                AdiBasePrimaryKey priKey = new AdiBasePrimaryKey();
                priKey.RecordName = record;

                List<AdiBasePrimaryKey> priKeys = adiDB.QueryPKMatches(priKey);
                if (priKeys != null)
                {
                    foreach (AdiBasePrimaryKey item in priKeys)
                    {
                        // The default layout is well, run, description, record; e.g. W1, R2, D3
                        // under record REC gives [W1, R2, D3, REC].
                        string[] priKey2 = new string[] { item.Well, item.Run, item.Description, record };
                        if (customOrder != null)
                        {
                            // With customOrder, the array goes to PelvoTia.ReorderArray with the
                            // index order 0, 1, 2, 3 and customOrder, and the returned array is
                            // what gets stored and sent.
                            priKey2 = PelvoTia.ReorderArray<string>(priKey2, new int[] { 0, 1, 2, 3 }, customOrder);
                        }
                        primKeys.Add(priKey2);
                        if (usePrimaryKey != null)
                        {
                            // Send the given primary key using the provided delegate
                            usePrimaryKey.Invoke(priKey2);
                        }

                        // Each match is disposed once its strings have been copied into the array.
                        item.Dispose();
                    }
                }
                priKey.Dispose();
            }

            return primKeys;
        }

        /// <summary>
        /// Using the given database connection and partial key, queries the tables
        /// for all the primary keys. Aka all the wells, runs, records,  and descriptions combinations. Will return null if unsuccessful.
        /// </summary>
        public static List<String> QueryPrimaryKeys(AdiDB adiDB, AdiBasePrimaryKey partialKey, AdiUtils.KeyType[] order, KeyFilters recordFilters, KeyFilters descriptionFilters)
        {
            List<String> plKeys = new List<string>();

            // Exactly four key types are needed, one per nested loop below; null or any other
            // length returns null before any query runs.
            if (order == null || order.Length != 4) { return null; }


            // The top-level query runs on a key built from partialKey, which is disposed right
            // after.
            AdiBasePrimaryKey topKey = new AdiBasePrimaryKey(partialKey);
            List<String> priList = GetKeyList(adiDB, order[0], topKey);
            topKey.Dispose();
            if (priList != null)
            {
                // Only the top-level values are sorted; the lower levels keep the order their
                // queries return.
                priList.Sort();

                if (priList != null)
                {
                    foreach (String pri in priList)
                    {
                        // Each top-level value starts from a fresh key built from partialKey, so
                        // nothing chosen under the previous value carries over.
                        AdiBasePrimaryKey newKey = new AdiBasePrimaryKey(partialKey);
                        AssignPriKey(pri, order[0], ref newKey);

                        List<String> secondaryList = GetKeyList(adiDB, order[1], newKey);
                        if (secondaryList != null)
                        {
                            foreach (String sec in secondaryList)
                            {
                                AssignPriKey(sec, order[1], ref newKey);

                                List<String> recordList = GetKeyList(adiDB, order[2], newKey);
                                if (recordList != null)
                                {
                                    foreach (String rec in recordList)
                                    {
                                        AssignPriKey(rec, order[2], ref newKey);

                                        List<String> descriptionList = GetKeyList(adiDB, order[3], newKey);
                                        if (descriptionList != null)
                                        {
                                            foreach (String des in descriptionList)
                                            {
                                                AssignPriKey(des, order[3], ref newKey);

                                                // Filters are checked only at the innermost level,
                                                // on record name and description wherever those sit
                                                // in order, so every combination is still queried
                                                // first.
                                                if (IsValueAcceptable(recordFilters, newKey.RecordName) &&
                                                    IsValueAcceptable(descriptionFilters, newKey.Description))
                                                {
                                                    String key = "";

                                                    // Joins the four fields in the given order, each
                                                    // followed by a bar. E.g. order Record, Well, Run,
                                                    // Description with REC, W1, R2, D3 gives
                                                    // REC|W1|R2|D3| with a trailing bar.
                                                    for (int i = 0; i < order.Length; i++)
                                                    {
                                                        switch (order[i])
                                                        {
                                                            case AdiUtils.KeyType.Well: key += newKey.Well + "|"; break;
                                                            case AdiUtils.KeyType.Run: key += newKey.Run + "|"; break;
                                                            case AdiUtils.KeyType.Record: key += newKey.RecordName + "|"; break;
                                                            case AdiUtils.KeyType.Description: key += newKey.Description + "|"; break;
                                                        }
                                                    }

                                                    plKeys.Add(key);
                                                }
                                            }
                                        }
                                        // Resets the order[3] field to partialKey's value before
                                        // the next order[2] value, so the next innermost query
                                        // sees only the fields chosen above it; RemovePriKey swaps
                                        // newKey for a new object.
                                        RemovePriKey(partialKey, order[3], ref newKey);
                                    }
                                }
                                // Same reset for the order[2] field before the next order[1]
                                // value. The order[1] field is simply overwritten by the next
                                // assignment, and the order[0] field by rebuilding the key.
                                RemovePriKey(partialKey, order[2], ref newKey);
                            }
                        }
                        // Disposes whichever object newKey refers to after the resets, not the one
                        // first built above.
                        newKey.Dispose();
                    }
                }
            }

            return plKeys;
        }

        /// <summary>
        /// Maps a key type to one of four list queries on adiDB, with runs listed using the false
        /// flag. A value outside the enum gives null, which QueryPrimaryKeys treats as no entries.
        /// </summary>
        private static List<String> GetKeyList(AdiDB adiDB, AdiUtils.KeyType Type, AdiBasePrimaryKey key)
        {
            switch (Type)
            {
                case AdiUtils.KeyType.Well: return adiDB.QueryWellList(key);
                case AdiUtils.KeyType.Run: return adiDB.QueryRunList(key, false);
                case AdiUtils.KeyType.Record: return adiDB.QueryRecordList(key);
                case AdiUtils.KeyType.Description: return adiDB.QueryRecDesc(key);
                default: return null;
            }
        }

        /// <summary>
        /// Writes one string into the field named by type, leaving the others as they are; a type
        /// outside the enum changes nothing.
        /// </summary>
        private static void AssignPriKey(String key, AdiUtils.KeyType type, ref AdiBasePrimaryKey priKey)
        {
            switch (type)
            {
                case AdiUtils.KeyType.Well: priKey.Well = key; break;
                case AdiUtils.KeyType.Run: priKey.Run = key; break;
                case AdiUtils.KeyType.Record: priKey.RecordName = key; break;
                case AdiUtils.KeyType.Description: priKey.Description = key; break;
            }
        }

        /// <summary>
        /// Builds a new key from partialKey and copies back every field set on priKey except the
        /// one named by type, then disposes the old key and returns the new one through ref. E.g.
        /// type Description with priKey holding W1, R2, REC, D3 gives W1, R2, REC plus partialKey's
        /// description.
        /// </summary>
        private static void RemovePriKey(AdiBasePrimaryKey partialKey, AdiUtils.KeyType type, ref AdiBasePrimaryKey priKey)
        {
            AdiBasePrimaryKey myKey = new AdiBasePrimaryKey(partialKey);

            switch (type)
            {
                case AdiUtils.KeyType.Well:
                    if (priKey.IsRunSet) { myKey.Run = priKey.Run; }
                    if (priKey.IsRecordNameSet) { myKey.RecordName = priKey.RecordName; }
                    if (priKey.IsDescriptionSet) { myKey.Description = priKey.Description; }
                    break;
                case AdiUtils.KeyType.Run:
                    if (priKey.IsWellSet) { myKey.Well = priKey.Well; }
                    if (priKey.IsRecordNameSet) { myKey.RecordName = priKey.RecordName; }
                    if (priKey.IsDescriptionSet) { myKey.Description = priKey.Description; }
                    break;
                case AdiUtils.KeyType.Record:
                    if (priKey.IsRunSet) { myKey.Run = priKey.Run; }
                    if (priKey.IsWellSet) { myKey.Well = priKey.Well; }
                    if (priKey.IsDescriptionSet) { myKey.Description = priKey.Description; }
                    break;
                case AdiUtils.KeyType.Description:
                    if (priKey.IsRunSet) { myKey.Run = priKey.Run; }
                    if (priKey.IsRecordNameSet) { myKey.RecordName = priKey.RecordName; }
                    if (priKey.IsWellSet) { myKey.Well = priKey.Well; }
                    break;
            }

            priKey.Dispose();
            priKey = myKey;
        }

        /// <summary>
        /// A null filter accepts everything; exclusive filters reject listed values, inclusive ones
        /// accept only listed values. E.g. Filters {A}: exclusive gives A false and B true,
        /// inclusive gives A true and B false.
        /// </summary>
        private static bool IsValueAcceptable(KeyFilters filters, String valueToCheck)
        {
            if (filters != null)
            {
                if (filters.IsExclusive)
                {
                    if (filters.Filters.Contains(valueToCheck))
                    {
                        return false;
                    }
                }
                else if (!filters.Filters.Contains(valueToCheck))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Using the given INSITE database connection, query the database to find all the sidetrack runs, starting
        /// with the given well bore and going up the tree, primarily using the well info record. Once the routine is
        /// complete, output a list of WellRunPair objects, parent well runs first. The well based entries are
        /// not part of the output.
        /// </summary>
        public static List<WellRunPair> QueryAllSidetrackRuns(AdiDB connection, string well, ref string errorString)
        {
            // Stays null when the connection is null or not connected, which makes the method
            // return null with errorString saying why.
            List<WellRunPair> output = null; // Keep a single list of all well and run names, 1 to 1 relationship
            // Query once to find the well info of the base well
            if (connection != null)
            {
                if (connection.IsConnected())
                {
                    // This function returns a list of runs. With a well name, it
                    // does not include "Well Based" as one of the options. We need
                    // to add the well based option to the list manually.
                    List<string> runList = connection.QueryRunList(well, false);
                    // A null run list counts as empty, so a well with no runs can still pick up
                    // its well-based entry.
                    if (runList == null)
                    {
                        runList = new List<string>();
                    }

                    output = new List<WellRunPair>();
                    // Each run of the starting well is paired with that well, in the order
                    // QueryRunList returns.
                    runList.ForEach(delegate(String x)
                        {
                            output.Add(new WellRunPair(well, x));
                        });

                    errorString = string.Empty;
                }
                else
                {
                    errorString = string.Format("AdiDB parameter is not connected to a database!\n" +
                                                "Server = {0}",
                                                connection.Server);
                }
            }
            else
            {
                errorString = "AdiDB parameter is null!";
            }

            if (output == null)
            {
                return null;
            }

            // Adds well based as the "run" along with the base well
            List<string> wellDescriptions = connection.QueryRecDesc(well, "Well Based", "Well Info");
            // The well-based entry goes first only when Well Info has a description under Well
            // Based. It keeps the list non-empty for the check below and lets RunIsValid accept
            // the first parent run.
            if (wellDescriptions != null && wellDescriptions.Count > 0)
            {
                output.Insert(0, new WellRunPair(well, "Well Based"));
            }

            // Was there an error?
            if (output == null || output.Count == 0)
            {
                // With no runs and no well info, errorString names the server and well and null is
                // returned.
                errorString = string.Format("Requested well does not contain any runs!\n" +
                                            "Server = {0}\n" +
                                            "Well = {1}",
                                            connection.Server,
                                            well);
                return null;
            }

            // Used to traverse up the tree of positions in the data
            string currentWell = well;

            // As long as we are still successful in connecting, reading sidetrack
            // information from the well info record and finding a kickoff run, keep going.
            bool sidetrack;
            // Each pass reads where currentWell branched off and scans its parent's runs for the
            // one holding the kickoff depth. A hit moves currentWell up to the parent; a pass with
            // no hit, or any read error, ends the walk.
            do
            {
                // Read the base well format string then convert it
                string error = string.Empty;
                SidetrackInfo parentWellInfo = QuerySidetrackInfo(connection, currentWell, ref error);

                // On an error, break the one time routine from running here! This is how we
                // break of of the routine.
                if (error != string.Empty)
                {
                    // The error text is discarded; the runs collected so far are still returned.
                    break;
                }

                // Get a new list of all runs based on the sidetrack well string that identifies the parent well
                List<string> runsT = connection.QueryRunList(parentWellInfo.Well, false);
                if (runsT == null)
                {
                    runsT = new List<string>();
                }
                // The parent's runs are walked from the end of the queried list backwards.
                runsT.Reverse();

                // Reset on each pass; once a run matches, it stays true for every later run in
                // this loop.
                sidetrack = false;

                // Filter the runs that have been found in the parent well by checking depths
                // of each run with the well on which these runs are found (not necessarily the initial well)
                foreach (String run in runsT)
                {
                    String errorString2 = string.Empty;
                    // A run counts only when its depths read cleanly and the kickoff depth lies
                    // within its start and end depths; a null result or any error text leaves
                    // sidetrack as it was.
                    bool? isSidetrack = CheckRunKickoff(connection, parentWellInfo.Well, connection.ConvertToRunNumber(run), parentWellInfo.Depth, ref errorString2);
                    if (errorString2 == string.Empty && isSidetrack.HasValue && isSidetrack.Value == true)
                    {
                        sidetrack = true;
                        currentWell = parentWellInfo.Well;
                    }

                    // After the first hit, that run and each later one in the walk go to the front
                    // if RunIsValid allows. E.g. with Well Based first and parent runs walked as
                    // 0003, 0002, 0001, a hit on 0002 inserts 0002, then 0001, which sorts before
                    // 0002, giving 0001, 0002, Well Based.
                    if (sidetrack && RunIsValid(output, run))
                    {
                        output.Insert(0, new WellRunPair(parentWellInfo.Well, run));
                    }
                }
            }
            while (sidetrack);

            // The "Well Based" marker is not returned.
            output.RemoveAll(delegate(WellRunPair pair) { return pair.Run.Equals("Well Based"); });

            // An empty list can come back here when the only entry was well based.
            return output;
        }

        /// <summary>
        /// Reads the parent well ID and two depths from the Well Info record of the given well at
        /// run alias 0. Each failure path returns null with errorString set, and only success
        /// clears errorString, which is what QueryAllSidetrackRuns tests.
        /// </summary>
        private static SidetrackInfo QuerySidetrackInfo(AdiDB connection, string well, ref string errorString)
        {
            SidetrackInfo returnValue = null;
            // Open the required fields w/in these datasets
            if (connection != null)
            {
                if (connection.IsConnected())
                {
                    // Opened in WRITE mode with an empty description; the using block disposes the
                    // dataset after the Close in the finally below.
                    using (AdiDataSet stInfo = new AdiDataSet(connection,                       // AdiDB object containing this query
                                                              "Well Info",                      // Hard coded record for quering
                                                              "",                               // Hard coded description for quering
                                                              AdiRecord.OpenMode.WRITE))
                    {
                        stInfo.Well = well;
                        stInfo.BagDataMode = true;
                        stInfo.RealTimeMode = false;
                        stInfo.Run = connection.ConvertToRunAlias(0);

                        if (stInfo.Open() || stInfo.ReOpen())
                        {
                            object value;
                            string stParentWellId = string.Empty;
                            // MinValue marks a value that was not read and shows up as such in the
                            // exception message.
                            double stParentMD   = Double.MinValue;
                            double stDepth      = Double.MinValue;
                            bool success = true;

                            try
                            {
                                value = 0; // Reset
                                // Each read is tried even after an earlier one fails, so success
                                // ends false if any of the three is missing.
                                if (stInfo.ReadBagData(ref value, "ST Well ID", AdiVariable.VariableType.USERWELLID, ""))
                                {
                                    stParentWellId = System.Convert.ToString(value);
                                }
                                else
                                {
                                    success = false;
                                }

                                value = 0; // Reset
                                if (stInfo.ReadBagData(ref value, "ST Time", AdiVariable.VariableType.METERS, ""))
                                {
                                    // The second SidetrackInfo argument is filled from the bag
                                    // variable named ST Time, read with the METERS type.
                                    stParentMD = System.Convert.ToDouble(value);
                                }
                                else
                                {
                                    success = false;
                                }

                                value = 0; // Reset
                                if (stInfo.ReadBagData(ref value, "ST Depth", AdiVariable.VariableType.METERS, ""))
                                {
                                    stDepth = System.Convert.ToDouble(value);
                                }
                                else
                                {
                                    success = false;
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception ends the method here, with the finally closing the
                                // dataset first.
                                returnValue = null;
                                errorString = string.Format("Exception thrown while trying to read bag data!\n" +
                                                            "ST Well ID = {0}\n" +
                                                            "ST Time = {1}\n" +
                                                            "ST Depth = {2}\n" +
                                                            "{3}\n{4}\n{5}",
                                                            stParentWellId,
                                                            stParentMD.ToString(),
                                                            stDepth.ToString(),
                                                            e.Message,
                                                            e.InnerException,
                                                            e.StackTrace);
                                return returnValue;
                            }
                            finally
                            {
                                stInfo.Close();
                            }

                            if (success)
                            {
                                // Built only when all three reads worked; errorString is cleared
                                // so the caller sees success.
                                returnValue = new SidetrackInfo(stParentWellId, stParentMD, stDepth);
                                errorString = string.Empty;
                            }
                            else
                            {
                                returnValue = null;
                                errorString = string.Format("Could not read one or more of the requested variables!\n" +
                                                            "Server = {0}\n" +
                                                            "Well = {1}\n" +
                                                            "Run = {2}\n" +
                                                            "Record = {3}\n" +
                                                            "Description = {4}",
                                                            connection.Server,
                                                            stInfo.Well,
                                                            stInfo.Run,
                                                            stInfo.RecordName,
                                                            stInfo.Description);
                            }
                        }
                        else
                        {
                            errorString = string.Format("Could not open AdiDataSet!\n" +
                                                        "Server = {0}\n" +
                                                        "Well = {1}\n" +
                                                        "Run = {2}\n" +
                                                        "Record = {3}\n" +
                                                        "Description = {4}",
                                                        connection.Server,
                                                        stInfo.Well,
                                                        stInfo.Run,
                                                        stInfo.RecordName,
                                                        stInfo.Description);
                        }
                    }
                }                
                else
                {
                    errorString = string.Format("AdiDB parameter is not connected to a database!\n" +
                                                "Server = {0}",
                                                connection.Server);
                }
            }
            else
            {
                errorString = "AdiDB parameter is null!";
            }

            return returnValue;
        }

        /// <summary>
        /// Gives three answers: true when the kickoff depth falls inside the run's depth range,
        /// false when it doesn't, and null with errorString set when Run Info can't be opened or
        /// read.
        /// </summary>
        private static bool? CheckRunKickoff(AdiDB connection, string well, int run, double kickoffDepth, ref string errorString)
        {
            bool? returnValue = null;
            // Open the required fields w/in these datasets
            if (connection != null)
            {
                if (connection.IsConnected())
                {
                    using (AdiDataSet runOverview = new AdiDataSet(connection,                      // AdiDB object containing this query
                                                                   "Run Info",                      // Hard coded record
                                                                   "",                              // Hard coded description
                                                                   AdiRecord.OpenMode.WRITE))
                    {
                        runOverview.Well = well;
                        runOverview.BagDataMode = true;
                        runOverview.RealTimeMode = false;
                        // The caller passes a run number from ConvertToRunNumber, and it is turned
                        // back into an alias here.
                        runOverview.Run = connection.ConvertToRunAlias(run);

                        if (runOverview.Open() || runOverview.ReOpen())
                        {
                            object value;
                            // Depths are kept as float, so the double kickoff depth is compared
                            // against single-precision values.
                            float startDepth = float.MinValue;
                            float endDepth = float.MinValue;
                            bool success = true;

                            try
                            {
                                value = 0; // Reset value
                                if (runOverview.ReadBagData(ref value, "Start Depth", AdiVariable.VariableType.METERS, ""))
                                {
                                    startDepth = System.Convert.ToSingle(value);
                                }
                                else
                                {
                                    success = false;
                                }

                                value = 0; // Reset value
                                if (runOverview.ReadBagData(ref value, "End Depth", AdiVariable.VariableType.METERS, ""))
                                {
                                    endDepth = System.Convert.ToSingle(value);
                                }
                                else
                                {
                                    success = false;
                                }
                            }
                            catch (Exception e)
                            {
                                returnValue = null;
                                errorString = string.Format("Exception thrown while trying to read bag data!\n" +
                                                            "{0}\n{1}\n{2}",
                                                            e.Message,
                                                            e.InnerException,
                                                            e.StackTrace);
                                return returnValue;
                            }
                            finally
                            {
                                runOverview.Close();
                            }

                            if (success)
                            {
                                // Both ends are inclusive. E.g. start 1000 and end 1500: a kickoff
                                // of 1000 or 1200 gives true, and 1600 gives false.
                                returnValue = ((startDepth <= kickoffDepth) && (kickoffDepth <= endDepth));
                                errorString = string.Empty;
                            }
                            else
                            {
                                returnValue = null;
                                errorString = string.Format("Could not read one or more of the requested variables!\n" +
                                                            "Server = {0}\n" +
                                                            "Well = {1}\n" +
                                                            "Run = {2}\n" +
                                                            "Record = {3}\n" +
                                                            "Description = {4}",
                                                            connection.Server,
                                                            runOverview.Well,
                                                            runOverview.Run,
                                                            runOverview.RecordName,
                                                            runOverview.Description);
                            }
                        }
                        else
                        {
                            errorString = string.Format("Could not open AdiDataSet!\n" +
                                                        "Server = {0}\n" +
                                                        "Well = {1}\n" +
                                                        "Run = {2}\n" +
                                                        "Record = {3}\n" +
                                                        "Description = {4}",
                                                        connection.Server,
                                                        runOverview.Well,
                                                        runOverview.Run,
                                                        runOverview.RecordName,
                                                        runOverview.Description);
                        }
                    }
                }
                else
                {
                    errorString = string.Format("AdiDB parameter is not connected to a database!\n" +
                                                "Server = {0}",
                                                connection.Server);
                }
            }
            else
            {
                errorString = "AdiDB parameter is null!";
            }

            return returnValue;
        }

        /// <summary>
        /// Looks only at the first pair in the list. A well-based first entry, or an empty list,
        /// gives true; otherwise run must sort before that first run by culture-sensitive
        /// CompareTo, e.g. with first run 0003, 0002 gives true while 0003 or 0004 gives false.
        /// </summary>
        private static bool RunIsValid(List<WellRunPair> list, string run)
        {
            // The list of runs will always be a well based run so just
            // need to check alphabetically the first one.
            foreach (WellRunPair pair in list)
            {
                if (!pair.Run.Equals("Well Based"))
                {   // The first run alias is a sidetrack run, see if it is
                    // alphabetically before this one. If so, we are good.
                    if (run.CompareTo(pair.Run) < 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {   // First run alias is well based, just leave it and return true.
                    return true;
                }
            }
            // Reached only for an empty list.
            return true;
        }

        #endregion

        #endregion
    }
}
