using System;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Collections;

namespace SQLSrvGUI
{
    public class BakDetail
    {
        public enum IncType
        {
            Full = 0, Diff = 1, Log = 2, LogTrunc = 3, FileGroup = 4
        }
        public enum TimeUnit
        {
            Day = 0, Hour = 1
        }

        public SelectionSet SelSet;
        public OptionSet OptSet;
        public ArrayList SchSet;
        public TargetSet TgSet;

        public string strProc, strCmd;
        /// <summary>
        /// Defaults to true in every new instance, so a job runs immediately unless a caller clears
        /// this.
        /// </summary>
        public bool bImmediateRun = true;
        public Hashtable htFileGroup;

        /// <summary>
        /// Every sub-set and collection is allocated here, so none starts null; their fields stay
        /// at type defaults until set.
        /// </summary>
        public BakDetail()
        {
            SelSet = new SelectionSet();
            OptSet = new OptionSet();
            // Holds one entry per run schedule; a job can carry none, one or several schedules.
            SchSet = new ArrayList();
            TgSet = new TargetSet();

            htFileGroup = new Hashtable();
        }


        #region  "selectionset"
        public class SelectionSet
        {
            public string strInst;
            public string[] strDB;
            public bool bInclude;

            public SelectionSet()
            {

            }
        }
        #endregion


        #region "optionset"
        public class OptionSet
        {
            /// <summary>
            /// Defaults to Full, since Full is the enum's zero value.
            /// </summary>
            public IncType Type;
            public bool bMultiThread;
            /// <summary>
            /// Stored as decimal while the other counts are int.
            /// </summary>
            public decimal iThread;
            public int iMaxTrans;
            public int iMaxBlock;

            public bool bCompress;
            public int CompressRate;
            
            public bool bEncrypt;
            public string strEncryptLength;
            public string strPasswd;

            public bool bVerify;
            public bool bEmail;
            public string strEmailAddr;
            public bool bEmailOnlyAfterFail;

            public bool bNoRecovery;
            public OptionSet()
            {

            }
        }
        #endregion


        #region "scheduleset"
        public class ScheduleSet
        {
            public int freq_type;
            public int freq_interval;
            public int freq_subday_type;
            public int freq_subday_interval;
            public int freq_relative_interval;
            public int freq_recurrence_factor;
            public DateTime active_start_date;
            /// <summary>
            /// active_end_date is read only when this is true; false means the schedule has no end.
            /// </summary>
            public bool bHasEndDate = false;
            public DateTime active_end_date;
            public DateTime active_start_time;
            public DateTime active_end_time;
            public string strDesc;
            public ScheduleSet()
            {

            }
        }
        #endregion

        #region "targetset"
        public class TargetSet
        {
            /// <summary>
            /// Target folders, left null until assigned since this constructor allocates nothing.
            /// </summary>
            public ArrayList arrDir;
            public bool bAutoName;
            public string strBackupSetName;
            public bool bOverWrite;
            public bool bDelSameDBBS;
            public bool bDelBefBac;
            /// <summary>
            /// Age threshold for deleting old backup sets, counted in the unit below; that unit
            /// defaults to Day.
            /// </summary>
            public int iDelLongerThan;
            public TimeUnit unit;
            public TargetSet()
            {

            }
        }
        #endregion


    }
}
