/*
 * Holds a flat set of integer, string, boolean and enum preferences as public properties that
 * XmlSerializer writes and reads through SettingsLocal. Each XML element takes its property's
 * name, so renaming a property, such as the lowercase behandlerKunde or duration, makes older
 * files fall back to the default for it. On reading, a field keeps its initializer value for any
 * element the file lacks.
 */
using System;

namespace Raumplaner2
{
    [Serializable()]
    public class SettingsToSave
    {
        /// <summary>
        /// Defaults to false, so MySql_activ reads false when the file has no element for it.
        /// </summary>
        bool bMySql_activ;

        /// <summary>
        /// Looks only at the common data path. It returns true while that path is still the empty
        /// string it starts as, whatever the other values hold. XmlSerializer ignores methods, so
        /// this adds nothing to the file.
        /// </summary>
        public bool IsEmpty()
        {
            if (commonDataPath.Length == 0)
            {
                return true;
            }
            return false;
        }

        private int _nDuration = 30;	// Calendar Step

        /// <summary>
        /// Written to the XML by enum member name, for example Kunde for the default.
        /// </summary>
        public DB_Connect.BehandlerKunde behandlerKunde 
        { 
            get
            {
                return _behandlerKunde;
            }
            set
            {
                _behandlerKunde = value;
            }
        }


        public int RaumState
        {
            get
            {
                return _nRaumState;
            }
            set
            {
                _nRaumState = value;
            }
        }

        public int duration
        {
            get
            {
                return _nDuration;
            }
            set
            {
                _nDuration = value;
            }
        }

        private int windowWidth = 1000;
        private int windowHeight = 500;
        private string commonDataPath = "";
        private string sDB = "";

        private int iUserInfoWidth = 130;    // Spaltenbreite in IDB_UserInfo
        private int iUserRowHeight = 17;    // Zeilenhöhe in IDB_UserInfo
        private int iFrom = 8;                // Zeige nur Termine größer gleich
        private int iTo = 18;                // Zeige nur Termine kleiner gleich
        private int _nRaumState = 1;
        private bool _bSortUpDown = true;

        private DB_Connect.BehandlerKunde _behandlerKunde = DB_Connect.BehandlerKunde.Kunde;

        private string sMySqlServer = "";
        private string sMySqlUser = "";
        private string sMySqlDB = "";

        /// <summary>
        /// Plain stored integers with no range check, so whatever the file holds, including zero or
        /// negative values, comes back unchanged.
        /// </summary>
        public int WindowWidth
        {
            get
            {
                return windowWidth;
            }
            set
            {
                windowWidth = value;
            }
        }

        public int WindowHeight
        {
            get
            {
                return windowHeight;
            }
            set
            {
                windowHeight = value;
            }
        }

        public string CommonDataPath
        {
            get
            {
                return commonDataPath;
            }
            set
            {
                commonDataPath = value;
            }
        }

        public int UserInfoWidth
        {
            get
            {
                return iUserInfoWidth;
            }
            set
            {
                iUserInfoWidth = value;
            }
        }

        public int UserRowHeight
        {
            get
            {
                return iUserRowHeight;
            }
            set
            {
                iUserRowHeight = value;
            }
        }

        /// <summary>
        /// From and To are stored independently, and nothing here keeps From below To.
        /// </summary>
        public int From
        {
            get
            {
                return iFrom;
            }
            set
            {
                iFrom = value;
            }
        }

        public int To
        {
            get
            {
                return iTo;
            }
            set
            {
                iTo = value;
            }
        }

        public string DB
        {
            get
            {
                return sDB;
            }
            set
            {
                sDB = value;
            }
        }

        public bool SortUpDown
        {
            get
            {
                return _bSortUpDown;
            }
            set
            {
                _bSortUpDown = value;
            }
        }

        /// <summary>
        /// Together with MySqlUser and MySqlDB, this names the server, user and database; the class
        /// stores no password field.
        /// </summary>
        public string MySqlServer
        {
            get
            {
                return sMySqlServer;
            }
            set
            {
                sMySqlServer = value;
            }
        }

        public string MySqlUser
        {
            get
            {
                return sMySqlUser;
            }
            set
            {
                sMySqlUser = value;
            }
        }

        public string MySqlDB
        {
            get
            {
                return sMySqlDB;
            }
            set
            {
                sMySqlDB = value;
            }
        }

        /// <summary>
        /// Saved alongside the three MySql strings, but nothing in this class ties them together,
        /// so a true value with empty strings is kept as written.
        /// </summary>
        public bool MySql_activ
        {
            get
            {
                return bMySql_activ;
            }
            set
            {
                bMySql_activ = value;
            }
        }
    }
}
