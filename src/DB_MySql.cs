using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Media;
using MySql.Data.MySqlClient;

namespace Raumplaner2
{
    /// <summary>
    /// Keeps no connection open between calls. The only state is the connection string, so Init has
    /// to run before any query, because every query builds its connection from the string that Init
    /// sets.
    /// </summary>
    internal class DB_MySql : DB_Connect
    {
        /// <summary>
        /// Written only by Init and read by every method that opens a MySqlConnection.
        /// </summary>
        private string m_sConnentionString = string.Empty;

        /// <summary>
        /// Dummy
        /// </summary>
        public DB_MySql()
        {
        }

        // MySqlData, see http://dev.mysql.com/doc/refman/5.0/en/data-types.html

        public class ProjectData
        {
            /// <summary>
            /// Until Set is called, an instance holds MinValue for both times, an empty comment and
            /// id -1.
            /// </summary>
            public ProjectData()
            {
                this.dtIN = DateTime.MinValue;
                this.dtOUT = DateTime.MinValue;
                this.sComment = "";
                this.nID = -1;
            }

            /// <summary>
            /// Replaces all four values at once. GetData calls it exactly once per row, right after
            /// construction, so the defaults never reach the caller.
            /// </summary>
            public void Set(DateTime dt_in, DateTime dt_out, string comment, int iID)
            {
                this.dtIN = dt_in;
                this.dtOUT = dt_out;
                this.sComment = comment;
                this.nID = iID;
            }

            /// <summary>
            /// These properties are read-only, so after GetData returns a record its values change
            /// only through another call to Set.
            /// </summary>
            public string Comment { get { return this.sComment; } }
            public int id { get { return this.nID; } }
            public DateTime dtIn { get { return this.dtIN; } }
            public DateTime dtOut { get { return this.dtOUT; } }

            private DateTime dtIN;
            private DateTime dtOUT;
            private string sComment;
            private int nID;
        }

        /// <summary>
        /// Set the connection data of the MySQL server
        /// </summary>
        /// <param name="sServer">The MySQL server</param>
        public override void Init(string sServer, string MySqlDB, string MySqlUser, string MySqlPassword)
        {
            // Our connection string, change usernames, passwords, etc.
            MySqlConnectionStringBuilder connStr = new MySqlConnectionStringBuilder();
            // The builder quotes values that contain separators such as ';', so a password with
            // such characters is kept as one value instead of breaking the string apart.
            connStr.Server = sServer;
            connStr.UserID = MySqlUser;
            connStr.Password = MySqlPassword;
            connStr.Database = MySqlDB;
            // Only the string is stored here; no connection is opened, so bad credentials show up
            // first in IsConnected or in the first query.
            this.m_sConnentionString = connStr.ToString();
        }

        /* -------------------------------------------------------------------------------------- */
        // Check to see if your database connection is working.
        public override bool IsConnected()
        {
            // Any exception while opening the connection, such as an unreachable server or a
            // rejected login, is swallowed and ends in the final return false.
            try
            {
                // The using block disposes the connection on every path, including the early
                // returns inside it.
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    myConnection.Open();

                    // state = 1 means Connection Open
                    if (myConnection.State == System.Data.ConnectionState.Open)
                    {
                        // A successful open is closed again right away; the probe keeps nothing
                        // open for later calls.
                        myConnection.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Is this class for handling MySQL?
        /// </summary>
        /// <returns>True</returns>
        public override bool IsMySql() { return true; }

        /* -------------------------------------------------------------------------------------- */
        /*
         * Read all necessary informations for this project
         */
        public override ArrayList GetData(DateTime dtStart, DateTime dtEnd)
        {
            DateTime dt_in;
            DateTime dt_out;
            string comment;
            int id;
            ArrayList ProjectList = new ArrayList();

            try
            {
                // The connection is created outside a using block, so the finally below is what
                // disposes it, whether the read succeeds or throws.
                MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString);

                try 
                {
                    string stm;
                    // Only the exact pair MinValue and MaxValue selects the unfiltered statement.
                    // Any other pair uses BETWEEN, which includes both ends. For example, a start
                    // of 08:00 with an end of MaxValue still takes the filtered branch.
                    if (dtStart == DateTime.MinValue && dtEnd == DateTime.MaxValue)
                        stm = "SELECT inTimeEx,outTimeEx,comment,id FROM planer ORDER BY 1;";
                    else
                        stm = "SELECT inTimeEx,outTimeEx,comment,id FROM planer WHERE inTimeEx BETWEEN @start AND @end ORDER BY 1";

                    MySqlCommand MySqlCommand1 = new MySqlCommand(stm, myConnection);
                    // Both parameters are added in either branch. The unfiltered statement simply
                    // does not name them.
                    MySqlCommand1.Parameters.Add(Param("@start", dtStart.ToString("u")));
                    MySqlCommand1.Parameters.Add(Param("@end", dtEnd.ToString("u")));

                    // Open our MySqlConnection object here..
                    myConnection.Open();
                    MySqlCommand1.ExecuteNonQuery();

                    using (MySqlDataReader reader = MySqlCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The in time is read as text and parsed by Convert.ToDateTime, so the
                            // parse follows the current culture's date rules.
                            dt_in = Convert.ToDateTime(reader.GetString(0));
                            // An out time that MySqlDateTime reports as invalid becomes
                            // DateTime.MinValue. This is the same value that Add treats as an open
                            // booking with no end.
                            string sTmp = reader.GetMySqlDateTime(1).IsValidDateTime ? reader.GetString(1) : string.Empty;
                            if (sTmp == string.Empty)
                                dt_out = DateTime.MinValue;
                            else
                                dt_out = Convert.ToDateTime(sTmp);
                            comment = reader.GetString(2);
                            // The ordinals follow the SELECT list: 0 in, 1 out, 2 comment, 3 id.
                            id = reader.GetInt32(3);

                            ProjectData project = new ProjectData();
                            project.Set(dt_in, dt_out, comment, id);

                            // Each row becomes a new ProjectData, so the list preserves the ORDER
                            // BY 1 order, which sorts by in time.
                            ProjectList.Add(project);
                        }
                    }

                    myConnection.Close();
                 }
                finally
                {
                    if (myConnection != null)
                        ((IDisposable)myConnection).Dispose();
                }
            }
            catch (Exception)
            {
                // The bare throw keeps the original stack trace; the finally above has already
                // disposed the connection.
                throw;
            }
            // The list is empty, not null, when no booking falls into the range.
            return ProjectList;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Create the default tables
        /// </summary>
        /// <param name="sNewDBFile">Not used</param>
        /// <param name="sPassword">Not used</param>
        public override void Fill(string sNewDBFile = "", string sPassword = "")
        {
            // The five tables are created in a fixed order on one connection. The first statement
            // that fails, for example because its table already exists, jumps straight to the
            // catch, so the tables after it are not created in that run.
            try
            {
                using (MySqlConnection con = new MySqlConnection(this.m_sConnentionString))
                {
                    con.Open();

                    this.DoCmd(con, "CREATE TABLE todos(what TEXT);");

                    this.DoCmd(con, "CREATE TABLE room(name TEXT, city TEXT, street TEXT);");

                    // SELECT * readers depend on this column order. HasDoubleEntriesAndNotItself
                    // reads ordinals 5 and 6 as inTimeEx and outTimeEx, which holds only while id,
                    // anrede, vorname, name and fromgroup stay ahead of them.
                    this.DoCmd(con, "CREATE TABLE planer (id INTEGER NOT NULL auto_increment, anrede TEXT, vorname TEXT, name TEXT, fromgroup TEXT, inTimeEx TIMESTAMP, outTimeEx TIMESTAMP, ManualDatasetEntry INTEGER, diff INTEGER, comment TEXT, location TEXT, work1 TEXT, work2 TEXT, color INTEGER, behandler TEXT, raum TEXT, kunde TEXT, todo TEXT, PRIMARY KEY(id));");

                    // GetColorFromMember reads the integer color column, the ModifyMemberImageName
                    // overloads write the image blob, and GetMemberData returns it together with
                    // image_name.
                    this.DoCmd(con, "CREATE TABLE membernames(id INTEGER NOT NULL auto_increment, anrede TEXT, personalnr TEXT, vorname TEXT, name TEXT, groupname TEXT, street TEXT, country TEXT, zip TEXT, city TEXT, tel1 TEXT, tel2 TEXT, fax TEXT, mobile TEXT, picture TEXT, email TEXT, position TEXT, stellvertreter1 TEXT, stellvertreter2 TEXT, password TEXT, color INTEGER, sum INTEGER, company_start INTEGER, company_end INTEGER, birthday DATE, break TEXT, stat TEXT, report TEXT, image BLOB, image_name TEXT, PRIMARY KEY(id));");

                    this.DoCmd(con, "CREATE TABLE groupnames( groupname TEXT, admin_password TEXT, holidayeventsfile TEXT, ban_on_leave_start DATE, ban_on_leave_end DATE, min_at_office TEXT, shift_start DATE, shift_end DATE);");

                    // Any MySqlException from the statements above is swallowed by the catch, so
                    // Fill gives no sign of which tables exist afterwards.
                    con.Close();
                }
            }
            catch (MySqlException)
            {
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Add a new member
        /// </summary>
        /// <param name="sName">The name of the member</param>
        /// <param name="sPassword">The password of the member</param>
        public override void AddMember(string sName, string sPassword)
        {
            // Only name and password are written. Every other membernames column keeps its table
            // default, so lookups by name, vorname and anrede will not find this row until those
            // are filled.
            string sDo;
            sDo = "insert into membernames (name, password) values (@name,@password);";
            // The bool result is discarded, so a failure is reported only by the warning box
            // inside DoMySqlCommand.
            this.DoMySqlCommand(sDo, Param("@name", sName), Param("@password", sPassword));
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Add a data record of a booking
        /// </summary>
        public override void Add(string anrede, string vorname, string name, string fromgroup, DateTime inTime, DateTime outTime, int ManualDatasetEntry, string comment, string location, string work1, string work2, int colorDS, bool bDoShiftTest, string sBehandler, string sRoom, string sToDo, bool bTestForDataAndDelete = true)
        {
            string sDo;
            string sNewOut = string.Empty;
            // The duration is stored in whole seconds. For example, an in time of 08:00 and an out
            // time of 12:30 give 16200.
            long diff = (long)(outTime - inTime).TotalSeconds;
            // An out time of MinValue marks an open booking. Then diff becomes 0 and outTimeEx
            // receives an empty string, which is the form that GetInTimeAndNotOut and
            // ModifyMemberOutdate look for with outTimeEx = ''.
            if (outTime == DateTime.MinValue)
            {
                diff = 0;   // Kennzeichen für offen
            }
            else
            {
                // The "u" pattern writes the time as a sortable string ending in Z. It does not
                // convert the value to UTC.
                sNewOut = outTime.ToString("u");
            }

            // Each placeholder here must have a parameter of the same name below, because
            // parameters are bound by name and not by position.
            sDo = "insert into planer (anrede,vorname,name,fromgroup,inTimeEx,outTimeEx,ManualDatasetEntry,diff,comment,location,work1,work2,color,behandler,raum,todo) values (" +
                    "@anrede," +
                    "@vorname," +
                    "@name," +
                    "@fromgroup," +
                    "@inTime," +
                    "@outTime," +
                    "@manual," +
                    "@diff," +
                    "@comment," +
                    "@location," +
                    "@work1," +
                    "@work2," +
                    "@color," +
                    "@behandler," +
                    "@raum," +
                    "@todo);";
            // inTime is formatted with "u" like sNewOut, while manual, diff and color go in as
            // numbers. Param replaces any null string with an empty one.
            this.DoMySqlCommand(sDo,
                    Param("@anrede", anrede),
                    Param("@vorname", vorname),
                    Param("@name", name),
                    Param("@fromgroup", fromgroup),
                    Param("@inTime", inTime.ToString("u")),
                    Param("@outTime", sNewOut),
                    Param("@manual", ManualDatasetEntry),
                    Param("@diff", diff),
                    Param("@comment", comment),
                    Param("@location", location),
                    Param("@work1", work1),
                    Param("@work2", work2),
                    Param("@color", colorDS),
                    Param("@behandler", sBehandler),
                    Param("@raum", sRoom),
                    Param("@todo", sToDo));
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Add a new member with all its data
        /// </summary>
        /// <param name="password">The password of the member</param>
        public override void AddMember(string anrede, string personalnr, string vorname, string name, string groupname, string street, string country, string zip, string city, string tel1, string tel2, string fax, string mobile, string email, string position, string stellvertreter1, string stellvertreter2, string password, int color, int iCompanyStart, int iCompanyEnd, DateTime dtBirthday, string sStatistic)
        {
            // Every exception is swallowed here. A failed insert is also caught inside
            // DoMySqlCommand, which shows its warning and returns false, and that result is
            // ignored.
            try
            {
                string sDo;
                // The column list and the placeholder list run in the same order, so an added
                // column needs an entry in both and a matching Param below.
                sDo = "insert into membernames (anrede,personalnr,vorname,name,groupname,street,country,zip,city,tel1,tel2,fax,mobile,email,position,stellvertreter1,stellvertreter2,password,color,company_start,company_end,birthday,stat) values (" +
                    "@anrede,@personalnr,@vorname,@name,@groupname,@street,@country,@zip,@city,@tel1,@tel2,@fax,@mobile,@email,@position," +
                    "@stellvertreter1,@stellvertreter2,@password,@color,@company_start,@company_end,@birthday,@stat);";
                // birthday is passed as a DateTime and not as a "u" string, so the connector
                // converts it to the DATE column itself.
                this.DoMySqlCommand(sDo,
                    Param("@anrede", anrede),
                    Param("@personalnr", personalnr),
                    Param("@vorname", vorname),
                    Param("@name", name),
                    Param("@groupname", groupname),
                    Param("@street", street),
                    Param("@country", country),
                    Param("@zip", zip),
                    Param("@city", city),
                    Param("@tel1", tel1),
                    Param("@tel2", tel2),
                    Param("@fax", fax),
                    Param("@mobile", mobile),
                    Param("@email", email),
                    Param("@position", position),
                    Param("@stellvertreter1", stellvertreter1),
                    Param("@stellvertreter2", stellvertreter2),
                    Param("@password", password),
                    Param("@color", color),
                    Param("@company_start", iCompanyStart),
                    Param("@company_end", iCompanyEnd),
                    Param("@birthday", dtBirthday),
                    Param("@stat", sStatistic));
            }
            catch (Exception)
            {
            }
        }

        /* -------------------------------------------------------------------------------------- */
        public override DataTable GetMemberData(string sMember)
        {
            // The result is null when the query throws, such as when the connection fails, and an
            // empty table when no member matches, so callers can tell the two cases apart.
            DataTable dtTable = null;
            try
            {
                // The match on name is exact. ORDER BY 1 sorts by anrede, the first selected
                // column. Only this overload returns image and image_name.
                string sDo = "SELECT anrede, vorname, name, tel1, mobile, zip, city, street, email, color, image, image_name FROM membernames WHERE name = @name ORDER BY 1;";
                dtTable = DoPullData(sDo, Param("@name", sMember));
            }
            catch (Exception)
            {
            }
            return dtTable;
        }

        /* -------------------------------------------------------------------------------------- */
        public override DataTable GetMemberData(string sAnrede, string sVorname, string sMember)
        {
            DataTable dtTable = null;
            try
            {
                // All three name parts must match exactly, which picks one person when several
                // share a surname. The image columns are not selected here.
                string sDo = "SELECT anrede, vorname, name, tel1, mobile, zip, city, street, email, color FROM membernames WHERE name = @name AND vorname = @vorname AND anrede = @anrede ORDER BY 1;";
                dtTable = DoPullData(sDo, Param("@name", sMember), Param("@vorname", sVorname), Param("@anrede", sAnrede));
            }
            catch (Exception)
            {
            }
            return dtTable;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Lesen alle vom Typ für sGroup
        /// </summary>
        /// <returns></returns>
        public override ArrayList GetMembersInGroup(string sInGroup, bool bAddNameAndVorname, bool bSortAsc)
        {
            // Exceptions other than MySqlException are not caught below and propagate to the
            // caller; a MySqlException leaves whatever was collected so far.
            ArrayList MemberList = new ArrayList();

            try
            {
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    string sSql;
                    // LIKE with '%' on both sides matches the group anywhere inside groupname. For
                    // example, "Sales" also matches "Sales,Support". Only the direction of name
                    // changes between the two statements; vorname always sorts ascending.
                    if (bSortAsc)
                        sSql = "SELECT name, vorname, anrede FROM membernames WHERE groupname LIKE CONCAT('%', @group, '%') ORDER BY name ASC, vorname ASC;";
                    else
                        sSql = "SELECT name, vorname, anrede FROM membernames WHERE groupname LIKE CONCAT('%', @group, '%') ORDER BY name DESC, vorname ASC;";

                    MySqlCommand MySqlCommand1 = new MySqlCommand(sSql, myConnection);
                    // The group value is bound as a parameter and joined with the wildcards by
                    // CONCAT on the server, so wildcard characters typed into sInGroup still act
                    // as wildcards.
                    MySqlCommand1.Parameters.Add(Param("@group", sInGroup));
                    myConnection.Open();
                    MySqlCommand1.ExecuteNonQuery();
                    using (MySqlDataReader reader = MySqlCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string sName = reader.GetString(0);
                            string sVorname = reader.GetString(1);
                            string sAnrede = reader.GetString(2);

                            // With bAddNameAndVorname the entry reads "name, vorname, anrede".
                            // Otherwise it is just the surname, so two people with the same
                            // surname collapse into one entry.
                            string sNew = sName;
                            if (bAddNameAndVorname)
                                sNew = sName + ", " + sVorname + ", " + sAnrede;

                            // The Contains check drops duplicates and the length check drops empty
                            // surnames. With the combined form the string is never empty, because
                            // the separators alone give it a length of 4.
                            if (!MemberList.Contains(sNew) && sNew.Length > 0)
                                MemberList.Add(sNew);
                        }
                    }
                    myConnection.Close();
                }
            }
            catch (MySqlException)
            {
            }
            return MemberList;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Löschen der gesamten ID-Daten
        /// </summary>
        public override void ClearAllMemberData()
        {
            try
            {
                // Every row in membernames is removed. A failed delete is caught inside
                // DoMySqlCommand, which shows its warning, so this catch does not see it.
                this.DoMySqlCommand("DELETE FROM membernames");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Löschen der gesamten ID-Daten
        /// </summary>
        public override void ClearAllMemberData(string sGroupname)
        {
            try
            {
                // The match here is exact, unlike the LIKE match in GetMembersInGroup. For
                // example, "Sales" removes rows whose groupname is exactly "Sales" but keeps
                // "Sales,Support".
                this.DoMySqlCommand("DELETE FROM membernames WHERE groupname = @group", Param("@group", sGroupname));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Führe allgemeingültige Kommandos aus
        /// </summary>
        /// <param name="sql">Das Kommando</param>
        protected void DoCmd(MySqlConnection con, string sql)
        {
            // The caller's connection must already be open, and this method neither opens nor
            // closes it. Exceptions propagate, and Fill relies on that to stop at the first
            // failing statement.
            using (MySqlCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /* -------------------------------------------------------------------------------------- */
        public DataTable DoPullData(string sDo)
        {
            // Runs the statement with an empty parameter array through the overload below.
            return this.DoPullData(sDo, new MySqlParameter[0]);
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Liest Daten mit den übergebenen Parametern in eine Tabelle
        /// </summary>
        private DataTable DoPullData(string sDo, params MySqlParameter[] parameters)
        {
            // The table is created before the connection, so the caller gets an empty table when
            // the query returns no rows. A failure to open or query is not caught here.
            DataTable dt = new DataTable();
            using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
            {
                myConnection.Open();
                MySqlCommand cmd = new MySqlCommand(sDo, myConnection);
                // The parameters are attached to the command before the adapter takes it, so Fill
                // runs the statement with every placeholder bound.
                foreach (MySqlParameter parameter in parameters)
                    cmd.Parameters.Add(parameter);
                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                {
                    // The adapter creates the columns from the result set and adds one DataRow per
                    // returned row.
                    da.Fill(dt);
                }
                myConnection.Close();
            }
            return dt;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        ///  Fügt Daten beim initialen Anlegen der Datenbank ein
        /// </summary>
        public override void SaveMember(string anrede, string vorname, string name, string groupname, string tel1, string mobile, string Street, string City, string PLZ, string sImagename, string email = "")
        {
            try
            {
                // The password, color, birthday and image columns keep their defaults. Param
                // replaces a null value, such as a missing email, with an empty string.
                string sDo = "INSERT INTO membernames (anrede,vorname,name,groupname,tel1,mobile,street,city,zip,image_name,email) values(@anrede,@vorname,@name,@groupname,@tel1,@mobile,@street,@city,@zip,@image_name,@email);";
                this.DoMySqlCommand(sDo,
                    Param("@anrede", anrede),
                    Param("@vorname", vorname),
                    Param("@name", name),
                    Param("@groupname", groupname),
                    Param("@tel1", tel1),
                    Param("@mobile", mobile),
                    Param("@street", Street),
                    Param("@city", City),
                    Param("@zip", PLZ),
                    Param("@image_name", sImagename),
                    Param("@email", email));
            }
            catch (Exception e)
            {
                // Database failures are caught inside DoMySqlCommand and never reach this rethrow.
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Löschen der ZimmerDaten
        /// </summary>
        public override void ClearAllRoomData()
        {
            try
            {
                // Every room row is removed. Failures are shown by DoMySqlCommand and are not
                // rethrown here.
                this.DoMySqlCommand("DELETE FROM room");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Fügt ein neues Zimmer hinzu
        /// </summary>
        /// <returns></returns>
        public override bool RoomAdd(string name, string city, string street)
        {
            try
            {
                string sDo;
                sDo = "insert into room (name,city,street) values (@name,@city,@street);";
                // False comes from the DoMySqlCommand result when the insert fails, or from the
                // catch below when an exception occurs outside it.
                if (!this.DoMySqlCommand(sDo, Param("@name", name), Param("@city", city), Param("@street", street)))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /* -------------------------------------------------------------------------------------- */
        public override DataTable GetRooms()
        {
            DataTable dtTable = null;
            try
            {
                string sDo = "SELECT * FROM room;";
                // The rows come back with the room table's columns in their created order: name,
                // city, street. Any exception makes GetRooms return null.
                dtTable = DoPullDataRooms(null, sDo);
            }
            catch (Exception)
            {
            }
            return dtTable;
        }

        /* -------------------------------------------------------------------------------------- */
        public override DataTable DoPullDataRooms(string sFile, string sDo)
        {
            // Runs the statement with no parameters and, as in DoPullData, lets open and query
            // failures propagate.
            DataTable dt = new DataTable();
            using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
            {
                myConnection.Open();
                using (MySqlDataAdapter da = new MySqlDataAdapter(new MySqlCommand(sDo, myConnection)))
                {
                    da.Fill(dt);
                }
                myConnection.Close();
            }
            return dt;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Lesen alle Rooms als Liste
        /// </summary>
        /// <returns></returns>
        public override ArrayList GetRoomsAsList()
        {
            ArrayList RoomsList = new ArrayList();
            try
            {
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    // There is no ORDER BY, so the rooms arrive in whatever order the server
                    // returns them.
                    MySqlCommand MySqlCommand1 = new MySqlCommand("SELECT name FROM room;", myConnection);
                    myConnection.Open();
                    MySqlCommand1.ExecuteNonQuery();
                    using (MySqlDataReader reader = MySqlCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Ordinal 0 is the single selected column, name.
                            RoomsList.Add(reader.GetString(0));
                        }
                    }
                    myConnection.Close();
                }
            }
            catch (Exception)
            {
            }
            // The catch above swallows failures, so the list can be empty, or partial when reading
            // stops midway.
            return RoomsList;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Lesen alle todos
        /// </summary>
        /// <returns>eine Liste aller todos</returns>
        public override ArrayList GetToDos()
        {
            ArrayList ToDosList = new ArrayList();
            try
            {
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    MySqlCommand MySqlCommand1 = new MySqlCommand("SELECT * FROM todos;", myConnection);
                    myConnection.Open();
                    MySqlCommand1.ExecuteNonQuery();
                    using (MySqlDataReader reader = MySqlCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ToDosList.Add(reader.GetString(0));
                        }
                    }
                    myConnection.Close();
                }
            }
            catch (Exception e)
            {
                // Unlike GetRoomsAsList, a failure here reaches the caller.
                throw e;
            }
            return ToDosList;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Löschen der gesamten ToDos
        /// </summary>
        public override void ClearAlToDos()
        {
            try
            {
                // Every to-do row is removed. Failures are shown by DoMySqlCommand's warning and
                // are not rethrown here.
                this.DoMySqlCommand("DELETE FROM todos");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Neues ToDo hinzufügen
        /// </summary>
        /// <param name="sToDo">Das ToDo</param>
        public override void AddToDos(string sToDo)
        {
            try
            {
                string sDo;
                sDo = "insert into todos (what) values (@what);";
                // Nothing is returned, so the caller learns of a failed insert only through the
                // warning box.
                this.DoMySqlCommand(sDo, Param("@what", sToDo));
            }
            catch (Exception)
            {
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Testet, ob dieser Datensatz zu einem doppelten Datum führen würde
        /// 
        ///                   doppelt
        /// Vor  |----------------==========+++++++++|Nach
        ///      |                |        +++++++++| == => doppelt
        ///      +++++++++++++++++++++++++|          | ++ => im sicheren Bereich
        ///      |          +++++++|    |          |
        ///      |          +++++++|    |          |
        /// 
        /// -Wenn sich beide Zeiträume überschneiden (auch bei gleichen Zeiten oder wenn der DS des Users den der Datenbank umschließt)
        ///  IN_der_datensatz_des_users < OUT_der_ds_von_datenbank && OUT_der_datensatz_des_users > IN_der_ds_von_datenbank
        /// 
        /// </summary>
        /// <param name="anrede">Anrede</param>
        /// <param name="vorname">Vorname</param>
        /// <param name="name">Name</param>
        /// <param name="dtInWant">Startzeit des neuen Users</param>
        /// <param name="dtOutWant">Endzeit des neuen Users</param>
        /// <param name="dtFoundStart">Die gefundene Startzeit die Doppelung realisieren</param>
        /// <param name="dtFoundEnd">Die gefundene Endeit die Doppelung realisieren</param>
        /// <param name="id">Der eigene ID Wert erlaubt es, die eigenen Zeilen auszuschließen</param>
        /// <returns>true bei Übereinstimmung, sonst false</returns>
        public override bool HasDoubleEntriesAndNotItself(string anrede, string vorname, string name, DateTime dtInWant, DateTime dtOutWant, ref DateTime dtFoundStart, ref DateTime dtFoundEnd, int id)
        {
            try
            {
                // Two ranges overlap when each one starts before the other ends. For example, an
                // existing 09:00-11:00 and a wanted 10:00-12:00 give 10 < 11 and 12 > 9, which is
                // a conflict. A wanted 11:00-12:00 gives 11 < 11, which is false, so bookings that
                // merely touch are allowed.
                string stm = "" +
                    "SELECT * FROM planer WHERE " +
                    "name = @name AND " +
                    "vorname = @vorname AND " +
                    "anrede = @anrede AND " +
                    "(id <> @id) AND (" +
                    "(@inWant < outTimeEx AND @outWant > inTimeEx)" +
                    ")";

                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    myConnection.Open();
                    MySqlCommand MySqlCommand1 = new MySqlCommand(stm, myConnection);
                    MySqlCommand1.Parameters.Add(Param("@name", name));
                    MySqlCommand1.Parameters.Add(Param("@vorname", vorname));
                    MySqlCommand1.Parameters.Add(Param("@anrede", anrede));
                    // Rows with this id are excluded, so an edited booking does not clash with
                    // itself. An id that no row carries checks the range against every booking of
                    // this person.
                    MySqlCommand1.Parameters.Add(Param("@id", id));
                    // Both bounds are sent as "u" strings and compared by the server against the
                    // TIMESTAMP columns.
                    MySqlCommand1.Parameters.Add(Param("@inWant", dtInWant.ToString("u")));
                    MySqlCommand1.Parameters.Add(Param("@outWant", dtOutWant.ToString("u")));
                    MySqlCommand1.ExecuteNonQuery();
                    MySqlDataReader reader = MySqlCommand1.ExecuteReader(System.Data.CommandBehavior.SingleResult);
                    while (reader.Read())
                    {
                        // With SELECT *, ordinals 5 and 6 are inTimeEx and outTimeEx in the planer
                        // layout created by Fill. They are parsed through Convert.ToDateTime.
                        dtFoundStart = Convert.ToDateTime(reader.GetString(5));
                        dtFoundEnd = Convert.ToDateTime(reader.GetString(6));
                        // Only the first conflicting row is reported through the ref arguments.
                        // The using block still disposes the connection on this early return.
                        return true;
                    }
                    myConnection.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Reached when no row overlaps, in which case dtFoundStart and dtFoundEnd keep the
            // values the caller passed in.
            return false;
        }

        /* -------------------------------------------------------------------------------------- */
        public override DateTime GetInTimeAndNotOut(string sSelectedMember)
        {
            DateTime dt = DateTime.MinValue;
            try
            {
                // An empty outTimeEx is the marker Add writes for an open booking. The match is on
                // surname only, not on vorname or anrede.
                string stm = "SELECT inTimeEx FROM planer WHERE name = @name AND outTimeEx = ''";
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    myConnection.Open();
                    MySqlCommand MySqlCommand1 = new MySqlCommand(stm, myConnection);
                    MySqlCommand1.Parameters.Add(Param("@name", sSelectedMember));
                    MySqlCommand1.ExecuteNonQuery();
                    MySqlDataReader reader = MySqlCommand1.ExecuteReader(CommandBehavior.SingleResult);
                    while (reader.Read())
                    {
                        // Only the first open booking is used. When there is none, the method
                        // returns DateTime.MinValue.
                        dt = Convert.ToDateTime(reader.GetString(0));
                        break;
                    }
                    myConnection.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Ändert die bisher angemeldete Zeit für einen Benutzer nachträglich
        /// </summary>
        /// <param name="sMemberToFind">Der Anzumeldende Benutzer</param>
        /// <param name="dtOutToSet">Das Datum</param>
        /// <param name="sComment">Ein evtl. Kommentar</param>
        public override void ModifyMemberOutdate(string sMemberToFind, DateTime dtOutToSet, string sComment)
        {
            try
            {
                // The comment is written first, while the booking still matches outTimeEx = ''.
                string sDo = "UPDATE planer SET comment = @comment WHERE name = @member AND outTimeEx = ''";
                this.DoMySqlCommand(sDo, Param("@comment", sComment), Param("@member", sMemberToFind));

                // The in time has to be read before outTimeEx is set, because GetInTimeAndNotOut
                // finds the booking only while its out time is empty.
                DateTime dtInTimeOrg = this.GetInTimeAndNotOut(sMemberToFind);

                // The new duration is in seconds. For example, an in time of 08:00 and an out time
                // of 16:30 give 30600.
                long diffNew = (long)(dtOutToSet - dtInTimeOrg).TotalSeconds;

                sDo = "UPDATE planer SET diff = @diff WHERE name = @member AND outTimeEx = ''";
                this.DoMySqlCommand(sDo, Param("@diff", diffNew), Param("@member", sMemberToFind));

                // Setting the out time is the last step because it removes the booking from every
                // outTimeEx = '' match. Done earlier, it would stop the diff update from finding
                // the row. When no booking is open, none of the three updates changes a row.
                sDo = "UPDATE planer SET outTimeEx = @out WHERE name = @member AND outTimeEx = ''";
                this.DoMySqlCommand(sDo, Param("@out", dtOutToSet.ToString("u")), Param("@member", sMemberToFind));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Ändert das Bild
        /// </summary>
        /// <param name="anrede">Der alte Wert für anrede</param>
        /// <param name="vorname">Der alte Wert für vorname</param>
        /// <param name="name">Der alte Wert für name</param>
        /// <param name="ImageData">Das Bild als byte-Array</param>
        public override bool ModifyMemberImageName(string anrede, string vorname, string name, byte[] ImageData)
        {
            try
            {
                string sDo = "UPDATE membernames SET image = @image WHERE name = @name AND vorname = @vorname AND anrede = @anrede";
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    // ImageData must not be null, because its Length is read before the command
                    // runs, and the resulting exception is rethrown.
                    MySqlParameter parImage = new MySqlParameter("?ImageData", MySqlDbType.Blob, ImageData.Length);
                    parImage.Value = ImageData;
                    MySqlCommand cmd = new MySqlCommand(sDo, myConnection);
                    // The byte array is bound directly to @image; AddWithValue takes the blob type
                    // from the array.
                    cmd.Parameters.AddWithValue("@image", ImageData);
                    cmd.Parameters.Add(Param("@name", name));
                    cmd.Parameters.Add(Param("@vorname", vorname));
                    cmd.Parameters.Add(Param("@anrede", anrede));
                    myConnection.Open();
                    cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // True means no exception occurred. It does not say whether a member row matched.
            return true;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Ändert das Bild
        /// </summary>
        /// <param name="anrede">Der alte Wert für anrede</param>
        /// <param name="vorname">Der alte Wert für vorname</param>
        /// <param name="name">Der alte Wert für name</param>
        /// <param name="sImage">Das Bild als Pfad/Name</param>
        public override bool ModifyMemberImageName(string anrede, string vorname, string name, string sImage)
        {
            try
            {
                string sDo = "UPDATE membernames SET  image = @image WHERE name = @name AND vorname = @vorname AND anrede = @anrede";
                // When the file exists its bytes are stored; otherwise DBNull clears the image
                // column. The parameter is built directly and not through Param, so the byte array
                // or DBNull reaches the command as it is.
                if (!this.DoMySqlCommand(sDo, new MySqlParameter("@image", System.IO.File.Exists(sImage) ? System.IO.File.ReadAllBytes(sImage) : (object)DBNull.Value), Param("@name", name), Param("@vorname", vorname), Param("@anrede", anrede)))
                    return false;
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Ändert die Zeiten von ...
        /// </summary>
        /// <param name="sMember">Der Raum, Behandler oder Kunde</param>
        /// <param name="dtNewInTime">Die neue IN-Zeit</param>
        /// <param name="dtNewOutTime">Die neue OUT-Zeit</param>
        public override void ModifyOutdate(int nID, string sMember, DateTime dtNewInTime, DateTime dtNewOutTime, ToDisplay toDisplay)
        {
            // The display form "surname, first name, title" is split at the commas. For example,
            // "Doe, Jane, Ms" gives name "Doe", vorname "Jane" and anrede "Ms". With fewer than
            // three parts all three stay empty.
            string[] sFullName = sMember.Split(new Char[] { ',' });
            string sAnrede = string.Empty;
            string sVorname = string.Empty;
            string sName = string.Empty;
            string sDo = string.Empty;
            if (sFullName.Count() > 2)
            {
                sAnrede = sFullName[2].Trim();
                sVorname = sFullName[1].Trim();
                sName = sFullName[0].Trim();
            }
            // The mode decides which column receives the member: Mode_1 writes the raw string into
            // raum, Mode_2 into behandler, and Mode_3 writes the three split parts.
            if (toDisplay == ToDisplay.Mode_1)
            {
                sDo = "UPDATE planer SET outTimeEx = @out,  raum = @member,  inTimeEx = @in WHERE id = @id";
            }
            else if (toDisplay == ToDisplay.Mode_2)
            {
                sDo = "UPDATE planer SET outTimeEx = @out,  behandler = @member,  inTimeEx = @in WHERE id = @id";
            }
            if (toDisplay == ToDisplay.Mode_3)
            {
                sDo = "UPDATE planer SET outTimeEx = @out,  name = @name,  vorname = @vorname,  anrede = @anrede,  inTimeEx = @in WHERE id = @id";
            }
            try
            {
                // All parameters are bound every time, and each statement uses only the ones it
                // names. Both times are written as "u" strings, and only the row with this id is
                // changed.
                this.DoMySqlCommand(sDo,
                    Param("@out", dtNewOutTime.ToString("u")),
                    Param("@in", dtNewInTime.ToString("u")),
                    Param("@member", sMember),
                    Param("@name", sName),
                    Param("@vorname", sVorname),
                    Param("@anrede", sAnrede),
                    Param("@id", nID));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Ändert die Farbe eines User
        /// </summary>
        /// <param name="sName">Der Name</param>
        /// <param name="sVorname">Der Vorname</param>
        /// <param name="sAnrede">Die Anrede</param>
        /// <param name="colorNew">Die neue Farbe</param>
        public override void ModifyMemberColor(string sName, string sVorname, string sAnrede, Color colorNew)
        {
            try
            {
                // The WPF color goes through Util into the integer stored in membernames.color,
                // the same column that GetColorFromMember turns back into a color with
                // Util.ConvertIntToColor.
                int color = Util.ConvertColorToInt(Util.ConvertMediaToSystemColor(colorNew));
                string sDo = "UPDATE membernames SET color = @color WHERE name = @name AND vorname = @vorname AND anrede = @anrede";
                this.DoMySqlCommand(sDo, Param("@color", color), Param("@name", sName), Param("@vorname", sVorname), Param("@anrede", sAnrede));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        ///  Einen nachträglichen Kommentar setzen
        /// </summary>
        /// <param name="nID">Die ID des Datensatzes</param>
        /// <param name="sComment">Der Kommentar</param>
        public override bool ModifyComment(int nID, string sComment)
        {
            try
            {
                // Only the row with this id changes. The method returns false when DoMySqlCommand
                // reports a failure.
                string sDo = "UPDATE planer SET  comment = @comment WHERE id = @id";
                if (!this.DoMySqlCommand(sDo, Param("@comment", sComment), Param("@id", nID)))
                    return false;
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Delete a data record of booking
        /// </summary>
        /// <param name="id">The id</param>
        public override void Delete(int id)
        {
            try
            {
                string sDo = "DELETE FROM planer WHERE id = @id";
                // Failures are caught inside DoMySqlCommand and shown as a warning, and this
                // method returns nothing either way.
                this.DoMySqlCommand(sDo, Param("@id", id));
            }
            catch (Exception)
            {
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Read all bookings and events
        /// </summary>
        /// <returns>All data</returns>
        public override List<HolidaysAndEventsEx> HolidaysAndEventsGet(string sGroupToMatch, DateTime dtFrom, DateTime dtTo, bool bAddVorname, BehandlerKunde behandlerKunde)
        {
            string sName;
            string sVorname;
            string sAnrede;
            string sBemerkung;
            string sToDo;
            string sRaum;
            string sBehandler;
            List<HolidaysAndEventsEx> holidaysAndEvents = new List<HolidaysAndEventsEx>();
            try
            {
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    string sDo = string.Empty;
                    // With an empty group, bookings from every group within the range are
                    // returned, and the statement has no ORDER BY. With a group, the match on
                    // fromgroup is exact and the result is sorted by surname, descending.
                    if (sGroupToMatch.Length == 0)
                    {
                        sDo = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer " +
                                "WHERE inTimeEx BETWEEN @from AND @to";
                    }
                    else
                    {
                        sDo = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer " +
                                "WHERE fromgroup = @group AND inTimeEx BETWEEN @from AND @to ORDER BY name DESC";
                    }

                    MySqlCommand MySqlCommand1 = new MySqlCommand(sDo, myConnection);
                    // All three parameters are always added; the statement without a group does
                    // not name @group.
                    MySqlCommand1.Parameters.Add(Param("@group", sGroupToMatch));
                    MySqlCommand1.Parameters.Add(Param("@from", dtFrom.ToString("u")));
                    MySqlCommand1.Parameters.Add(Param("@to", dtTo.ToString("u")));
                    myConnection.Open();
                    MySqlCommand1.ExecuteNonQuery();
                    using (MySqlDataReader reader = MySqlCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int nId = -1;
                            DateTime inTime;
                            DateTime outTime;
                            string sK_anrede;
                            string sK_vorname;
                            string sK_name;
                            string sWork1;
                            try
                            {
                                // The chained assignments keep copies in the sK_ variables,
                                // because sAnrede and sVorname may be overwritten below when the
                                // behandler is split, and sName when the first name is appended.
                                sK_anrede = sAnrede = reader.GetString(0);
                                sK_vorname = sVorname = reader.GetString(1);
                                sK_name = sName = reader.GetString(2);

                                inTime = Convert.ToDateTime(reader.GetString(3));
                                outTime = Convert.ToDateTime(reader.GetString(4));
                                sBemerkung = reader.GetString(5);
                                sWork1 = reader.GetString(6);
                                nId = reader.GetInt32(7);
                                sBehandler = reader.GetString(8);
                                sRaum = reader.GetString(9);
                                sToDo = reader.GetString(10);
                            }
                            catch (Exception)
                            {
                                // A row whose values cannot be read or parsed, for example a NULL
                                // column or an unparsable time, is skipped and the rest are still
                                // returned.
                                continue;
                            }

                            // work2 can carry a suffix after a comma. For example, "Holiday,A"
                            // gives the text "Holiday" with afternoon. "M" means morning and "E"
                            // means minute, while any other suffix or none leaves full.
                            string sWork2 = sWork1;
                            HolidaysAndEventsEx.eWhat for_what = HolidaysAndEventsEx.eWhat.full;
                            if (sWork1.Length != 0)
                            {
                                string[] sFullWork = sWork2.Split(new Char[] { ',' });
                                sWork2 = sFullWork[0];
                                if (sFullWork.Count() > 1)
                                {
                                    if (sFullWork[1] == "M")                        // Morgens
                                        for_what = HolidaysAndEventsEx.eWhat.morning;
                                    else if (sFullWork[1] == "A")                   // Nachmittags
                                        for_what = HolidaysAndEventsEx.eWhat.afternoon;
                                    else if (sFullWork[1] == "E")
                                        for_what = HolidaysAndEventsEx.eWhat.minute;
                                }
                            }

                            // With bAddVorname the shown name becomes "surname, first name,
                            // title". The sK_ copies keep the separate parts for the color lookup.
                            if (bAddVorname)
                                sName = sName + ", " + sVorname + ", " + sAnrede;

                            string sBehandlerName = string.Empty;
                            try
                            {
                                // A behandler with at least three comma parts overwrites sAnrede
                                // and sVorname with that person's parts, untrimmed.
                                // GetColorFromMember trims them before looking them up.
                                string[] sFullName = sBehandler.Split(new Char[] { ',' });
                                if (sFullName.Count() > 2)
                                {
                                    sAnrede = sFullName[2];
                                    sVorname = sFullName[1];
                                    sBehandlerName = sFullName[0];
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            // AliceBlue remains the color when behandlerKunde is neither Behandler
                            // nor Kunde, or when the behandler value had fewer than three parts,
                            // which leaves sBehandlerName empty.
                            Color colorBk = System.Windows.Media.Colors.AliceBlue;

                            // Each row runs one more query on its own connection to fetch the
                            // member's color, while the outer reader stays open on the first
                            // connection.
                            if (behandlerKunde == BehandlerKunde.Behandler)
                                colorBk = this.GetColorFromMember(sAnrede, sVorname, sBehandlerName);
                            else if (behandlerKunde == BehandlerKunde.Kunde)
                                colorBk = this.GetColorFromMember(sK_anrede, sK_vorname, sK_name);

                            // Lege hier die Holidays und auch die Events (toDo) fest
                            holidaysAndEvents.Add(new HolidaysAndEventsEx(sName, inTime, outTime, sWork2, for_what, colorBk, sBemerkung, nId, sBehandler, sRaum, sToDo));
                        }
                    }
                    myConnection.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // The list is returned empty, not null, when no booking falls within the range.
            return holidaysAndEvents;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Lesen der Events eines Zimmers, Behandlers oder Kunden
        /// </summary>
        /// <param name="sNameFrom">Der Zimmername, Behandler oder Kunde</param>
        /// <returns>Das gefundene Event oder null</returns>
        public override HolidaysAndEventsEx HolidaysAndEventsGet(string sNameFrom, DateTime dt, ToDisplay toDisplay)
        {
            // An empty name returns null without touching the database.
            if (sNameFrom.Length == 0)
                return null;

            string sName = "";
            string sVorname = "";
            string sAnrede = "";

            // Only exactly three comma parts fill the name fields, which the Mode_3 query needs.
            // Mode_1 and Mode_2 compare the raw, untrimmed sNameFrom instead.
            string[] sFullName = sNameFrom.Split(new Char[] { ',' });
            if (sFullName != null && sFullName.Count() == 3)
            {
                sName = sFullName[0].Trim();
                sVorname = sFullName[1].Trim();
                sAnrede = sFullName[2].Trim();
            }

            try
            {
                string sDo = string.Empty;
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    // Each mode picks a different match, but all of them require that dt lies
                    // within the booking, with both ends included.
                    if (toDisplay == ToDisplay.Mode_1)
                        sDo = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer " +
                                "WHERE raum = @nameFrom AND inTimeEx <= @dt AND outTimeEx >= @dt";
                    else if (toDisplay == ToDisplay.Mode_2)
                        sDo = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer " +
                                "WHERE behandler = @nameFrom AND inTimeEx <= @dt AND outTimeEx >= @dt";
                    if (toDisplay == ToDisplay.Mode_3)
                        sDo = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer " +
                                "WHERE name = @name AND vorname = @vorname AND anrede = @anrede AND inTimeEx <= @dt AND outTimeEx >= @dt";

                    MySqlCommand MySqlCommand1 = new MySqlCommand(sDo, myConnection);
                    // Every parameter is bound whatever the mode; each statement uses only the
                    // ones it names.
                    MySqlCommand1.Parameters.Add(Param("@nameFrom", sNameFrom));
                    MySqlCommand1.Parameters.Add(Param("@name", sName));
                    MySqlCommand1.Parameters.Add(Param("@vorname", sVorname));
                    MySqlCommand1.Parameters.Add(Param("@anrede", sAnrede));
                    // dt is sent as a "u" string for the server to compare with inTimeEx and
                    // outTimeEx.
                    MySqlCommand1.Parameters.Add(Param("@dt", dt.ToString("u")));
                    myConnection.Open();
                    MySqlCommand1.ExecuteNonQuery();
                    using (MySqlDataReader reader = MySqlCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime inTime;
                            DateTime outTime;
                            int nId = -1;
                            string my_sName = string.Empty;
                            string my_sVorname = string.Empty;
                            string my_sAnrede = string.Empty;
                            try
                            {
                                my_sAnrede = reader.GetString(0);                       // anrede
                                my_sVorname = reader.GetString(1);                      // vorname
                                my_sName = reader.GetString(2);                         // name

                                inTime = Convert.ToDateTime(reader.GetString(3));       // intime
                                // In this class ConvertToUniversalTime returns its argument
                                // unchanged, so the parsed times are kept as read.
                                inTime = this.ConvertToUniversalTime(inTime);
                                outTime = Convert.ToDateTime(reader.GetString(4));      // outtime
                                outTime = this.ConvertToUniversalTime(outTime);
                            }
                            catch (FormatException)
                            {
                                // Only a FormatException skips the row. Other read errors in this
                                // block, and any error from the reads after it, reach the outer
                                // catch and are rethrown.
                                continue;
                            }

                            // The columns from ordinal 5 on are read outside the inner try, so a
                            // NULL in one of them ends the whole call with an exception instead of
                            // skipping the row.
                            string sBemerkung = reader.GetString(5);            // comment
                            string sWork1 = reader.GetString(6);                // work2
                            nId = reader.GetInt32(7);                           // id
                            string sBehandler = reader.GetString(8);            // behandler
                            string sRaum = reader.GetString(9);                 // raum
                            string sToDo = reader.GetString(10);                // todo

                            string sWork2 = sWork1;
                            HolidaysAndEventsEx.eWhat for_what = HolidaysAndEventsEx.eWhat.full;
                            if (sWork1.Length != 0)
                            {
                                string[] sFullWork = sWork2.Split(new Char[] { ',' });
                                sWork2 = sFullWork[0];
                                if (sFullWork.Count() > 1)
                                {
                                    if (sFullWork[1] == "M")                        // Morgens
                                        for_what = HolidaysAndEventsEx.eWhat.morning;
                                    else if (sFullWork[1] == "A")                   // Nachmittags
                                        for_what = HolidaysAndEventsEx.eWhat.afternoon;
                                    else if (sFullWork[1] == "E")
                                        for_what = HolidaysAndEventsEx.eWhat.minute;
                                }
                            }

                            // Hole zu diesem Event die Signifikante Farbe
                            Color colorBk = this.GetColorFromEvent(sWork2);

                            // The display text is always built from the booking's own name parts,
                            // in "surname, first name, title" form, whatever mode found it.
                            string sDisplay = my_sName + ", " + my_sVorname + ", " + my_sAnrede;

                            // Returns on the first matching row; any further bookings that cover
                            // dt are not looked at.
                            return new HolidaysAndEventsEx(sDisplay, inTime, outTime, sWork2, for_what, colorBk, sBemerkung, nId, sBehandler, sRaum, sToDo);
                        }
                    }
                    myConnection.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Null means no booking of that room, behandler or person covers dt.
            return null;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Gibt die Farbe für das Event zurück
        /// </summary>
        /// <param name="sEvent">Der Name des Event</param>
        /// <returns>Die Farbe</returns>
        private Color GetColorFromEvent(string sEvent)
        {
            // Returns Orange whatever sEvent holds, so every event found by the single-booking
            // lookup gets the same color.
            return System.Windows.Media.Colors.Orange;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Findet die gewünschte Farbe für den jeweiligen Namen
        /// </summary>
        /// <param name="anrede">Die Anrede</param>
        /// <param name="vorname">Der Vorname</param>
        /// <param name="name">Der Name</param>
        /// <returns>The Color</returns>
        public override Color GetColorFromMember(string anrede, string vorname, string name)
        {
            // The default Color struct has all four channels at zero, so a member who is not found
            // comes back transparent black.
            Color color = new Color();
            // Trimming makes untrimmed parts, such as the behandler split in HolidaysAndEventsGet,
            // match the stored names.
            name = name.Trim();
            vorname = vorname.Trim();
            anrede = anrede.Trim();
            try
            {
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    MySqlCommand MySqlCommand1 = new MySqlCommand("SELECT color FROM membernames WHERE name = @name AND vorname = @vorname AND anrede = @anrede", myConnection);
                    MySqlCommand1.Parameters.Add(Param("@name", name));
                    MySqlCommand1.Parameters.Add(Param("@vorname", vorname));
                    MySqlCommand1.Parameters.Add(Param("@anrede", anrede));
                    myConnection.Open();
                    MySqlCommand1.ExecuteNonQuery();
                    using (MySqlDataReader reader = MySqlCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // A row whose color column is NULL gets LightSeaGreen. With
                                // several matching rows, the last one read decides the color.
                                color = System.Windows.Media.Colors.LightSeaGreen;  // Default-Farbe
                                if (reader.IsDBNull(0) == false)
                                {
                                    // The stored integer is turned back into a color by
                                    // Util.ConvertIntToColor, the inverse of the conversion that
                                    // ModifyMemberColor applies.
                                    color = Util.ConvertIntToColor(reader.GetInt32(0));
                                }
                            }
                            catch (FormatException)
                            {
                            }
                        }
                    }
                    myConnection.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return color;
        }

        /* -------------------------------------------------------------------------------------- */
        /* -------------------------------------------------------------------------------------- */
        // Start: Dienste, die hier keine Rolle spielen
        /* -------------------------------------------------------------------------------------- */
        /* -------------------------------------------------------------------------------------- */
        public override string GetPassword()
        {
            // In this class the password is always empty.
            return "";
        }

        /* -------------------------------------------------------------------------------------- */
        public override void SetPassword(string sPassword)
        {
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Der Pfad ist bereits im Server angegeben
        /// </summary>
        /// <returns></returns>
        public override string getFilePath()
        {
            // In this class there is no file path; the empty string is returned.
            return "";
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Nothing to change here
        /// </summary>
        /// <param name="dt">The date time to convert</param>
        /// <returns>The converted date time</returns>
        public override DateTime ConvertToUniversalTime(DateTime dt)
        {
            // Values pass through unchanged, so times read from MySQL are not shifted.
            return dt;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Ändert die Zeiten von ...
        /// </summary>
        /// <param name="nID">Die ID des Datensatzes</param>
        /// <param name="dtNewInTime">Die neue IN-Zeit</param>
        /// <param name="dtNewOutTime">Die neue OUT-Zeit</param>
        public override void ModifyOutdate(int nID, DateTime dtNewInTime, DateTime dtNewOutTime)
        {
            try
            {
                // Only the two times of the row with this id are replaced; diff and the other
                // columns keep their stored values.
                string sDo = "UPDATE planer SET outTimeEx = @out,  inTimeEx = @in WHERE id = @id";
                this.DoMySqlCommand(sDo, Param("@out", dtNewOutTime.ToString("u")), Param("@in", dtNewInTime.ToString("u")), Param("@id", nID));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// UPDATE und INSERT, da kehrt der Cursor nicht zurück
        /// </summary>
        /// <param name="sDo"></param>
        protected void DoMySqlCommand(string sDo)
        {
            // Runs the statement with an empty parameter array, and its success flag is discarded.
            this.DoMySqlCommand(sDo, new MySqlParameter[0]);
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// UPDATE und INSERT mit Parametern
        /// </summary>
        /// <returns>false, wenn die Transaktion fehlgeschlagen ist</returns>
        private bool DoMySqlCommand(string sDo, params MySqlParameter[] parameters)
        {
            // Each call opens its own connection and runs exactly one statement without an
            // explicit transaction.
            try
            {
                using (MySqlConnection myConnection = new MySqlConnection(this.m_sConnentionString))
                {
                    myConnection.Open();
                    MySqlCommand myCommand = new MySqlCommand(sDo, myConnection);
                    foreach (MySqlParameter parameter in parameters)
                        myCommand.Parameters.Add(parameter);
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
            catch (Exception)
            {
                // Every exception, whether from opening the connection or from running the
                // statement, ends here, so callers' catch blocks never see database errors from
                // this method.
                MessageBox.Show("Die Transaktion ist leider fehlgeschlagen", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                // False is the only failure signal callers get. Many of them ignore it and rely on
                // the warning box alone.
                return false;
            }
            return true;
        }

        /* -------------------------------------------------------------------------------------- */
        /// <summary>
        /// Erzeugt einen Parameter, null wird als leerer Text übergeben
        /// </summary>
        private static MySqlParameter Param(string sName, object value)
        {
            // A null value becomes an empty string, so, for example, a null comment is stored as
            // '' and not as NULL. The parameter type is left for the connector to infer from the
            // value.
            return new MySqlParameter(sName, value ?? string.Empty);
        }
    }
}
