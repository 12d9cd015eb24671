/*
 * Stores a planner's bookings, members, rooms and to-do entries in an SQLite file behind the
 * DB_Connect interface, and reuses the ProjectData type of the MySQL class so both backends hand
 * back the same booking objects. Fill or Read must run before anything else: they call SetDbName,
 * which builds the connection string that every later method opens a fresh connection from. Writes
 * go through DoSqliteCommand and reads through DoPullData or a data reader, with values bound by
 * AddParameters, which stores null as an empty string. Booking times sit in the planer table as
 * "u"-format text, so ranges and overlaps are compared as strings, and an empty outTimeEx marks a
 * booking that is still open.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Data.SqlTypes;
using MySql.Data.MySqlClient;
using System.Data.SQLite;
using Raumplaner2;
using ProjectData = Raumplaner2.DB_MySql.ProjectData;


namespace Raumplaner2
{
    /// <summary>
    /// Each operation opens and closes its own connection, so no connection lives between calls;
    /// the only state kept across calls is the file name, the password and the connection string
    /// built from them.
    /// </summary>
    internal class DB_SQLite: DB_Connect
    {
        public PersonIs _whatPerson;


        #region Basic Stuff
        /// <summary>
        /// Returns at once without touching any field; the file and password reach this class
        /// through Fill or Read, which call SetDbName.
        /// </summary>
        public override void Init(string sServer, string sDB, string sUser, string sPassword)
        {
            return;
        }

        /// <summary>
        /// Gives false only when building the connection object from the current string throws, and
        /// true otherwise.
        /// </summary>
        public override bool IsConnected()
        {

            try
            {

                using (SQLiteConnection con = new SQLiteConnection(m_sConnentionString))
                {
                    con.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lets callers tell this backend from the MySQL one without a type check.
        /// </summary>
        public override bool IsMySql()
        {
            return false;
        }



        /// <summary>
        /// Runs one statement without parameters on a connection that the caller has already opened
        /// and still owns; any exception goes to the caller, which in Fill is the table creation.
        /// </summary>
        protected void DoCmd(SQLiteConnection con, string sql)
        {
            using (SQLiteCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        // binds the values in order to @p0, @p1, ...
        private static void AddParameters(SQLiteCommand cmd, object[] aValues)
        {
            for (int i = 0; i < aValues.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, aValues[i] ?? string.Empty);
            }
        }


        /// <summary>
        /// Sets the three fields that every other method depends on; it must run before any query,
        /// because until then the connection string is empty.
        /// </summary>
        void SetDbName(string sDBFile,string sPassword)
        {
            m_DBFile = sDBFile;
            m_sPassword = sPassword;
            // sPassword must not be null, since Length is read on it; an empty password selects an
            // unencrypted file.
            if(sPassword.Length == 0)
            {
                // Example: file "a.db" with password "" gives "Data
                // Source=a.db;Version=3;New=True;".
                m_sConnentionString = "Data Source=" + m_DBFile + ";Version=3;New=True;";
                return;
            }
            

            // Example: file "a.db" with password "pw" gives "Data Source=a.db;Version=3;Password
            // =pw;", so the file is opened as encrypted with that key.
            m_sConnentionString = "Data Source=" + m_DBFile + ";Version=3;Password =" + m_sPassword + ";";
 
        }

        /// <summary>
        /// Returns the password from the last SetDbName, which SetPassword changes only after a
        /// successful re-key.
        /// </summary>
        public override string GetPassword()
        {
            return m_sPassword;
        }

        /// <summary>
        /// Passing an empty sPassword goes through SetDbName as well, so on success the connection
        /// string switches to the unencrypted New=True form.
        /// </summary>
        public override void SetPassword(string sPassword)
        {
            try
            {
                // The file is opened with the password from the last SetDbName and re-keyed to
                // sPassword; then the connection string and m_sPassword take the new password.
                // Errors are swallowed, and the old password stays.
                using (SQLiteConnection con = new SQLiteConnection(m_sConnentionString))
                {
                    con.Open();
                    con.ChangePassword(sPassword);
                    con.Close();
                }
                // Runs only after ChangePassword succeeded, so the stored connection string and
                // the file's key change together; a failed re-key jumps to the catch before this
                // line and leaves the old string in place.
                SetDbName(m_DBFile, sPassword);
            }
            catch (Exception)
            {
                return;
            }
       

        }

        #endregion


        // Creates a DB or at least tries to
        public override void Fill(string sNewDBFile,string sPassword)
        {
            try
            {
                // The new file becomes the target of every later call as soon as this line runs,
                // even if creating the tables below fails.
                SetDbName(sNewDBFile,sPassword);
                using (SQLiteConnection con = new SQLiteConnection(m_sConnentionString))
                {
                    // Opening an SQLite file that does not exist yet creates it, so a new path
                    // gives an empty database that the statements below fill.
                    con.Open();
                    // The statements have no IF NOT EXISTS, so on a file that already holds these
                    // tables the first CREATE fails with an SQLiteException that is rethrown; each
                    // statement runs on its own, so tables created before the failure stay.
                    DoCmd(con, "CREATE TABLE todos(what TEXT);");
                    DoCmd(con, "CREATE TABLE room(name TEXT, city TEXT, street TEXT);");
                    // Column order matters: HasDoubleEntriesAndNotItself reads SELECT * positions
                    // 5 and 6 as inTimeEx and outTimeEx. Declaring id INTEGER with PRIMARY KEY(id)
                    // makes it SQLite's rowid alias, so the insert in Add, which leaves id out,
                    // gets a new number.
                    DoCmd(con, "CREATE TABLE planer (id INTEGER, anrede TEXT, vorname TEXT, name TEXT, fromgroup TEXT, inTimeEx TIMESTAMP, outTimeEx TIMESTAMP, ManualDatasetEntry INTEGER, diff INTEGER, comment TEXT, location TEXT, work1 TEXT, work2 TEXT, color INTEGER, behandler TEXT, raum TEXT, kunde TEXT, todo TEXT, PRIMARY KEY(id));");
                    // There is no key here, so the same name, vorname and anrede can be stored
                    // twice; lookups by those three then meet several rows.
                    DoCmd(con, "CREATE TABLE membernames( id INTEGER, anrede TEXT, personalnr TEXT, vorname TEXT, name TEXT, groupname TEXT, street TEXT, country TEXT, zip TEXT, city TEXT, tel1 TEXT, tel2 TEXT, fax TEXT, mobile TEXT, picture TEXT, email TEXT, position TEXT, stellvertreter1 TEXT, stellvertreter2 TEXT, password TEXT, color INTEGER, sum INTEGER, company_start INTEGER, company_end INTEGER, birthday DATE, break TEXT, stat TEXT, report TEXT, image BLOB, image_name TEXT);");
                    DoCmd(con, "CREATE TABLE groupnames( groupname TEXT, admin_password TEXT, holidayeventsfile TEXT, ban_on_leave_start DATE, ban_on_leave_end DATE, min_at_office TEXT, shift_start DATE, shift_end DATE);");
                    con.Close();
                }
            }
            catch (SQLiteException e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Selects the file like Fill but creates nothing, then writes each member's surname to the
        /// console; any failure, including a NULL name that GetString cannot read, ends the call
        /// quietly while the file stays selected.
        /// </summary>
        public void Read(string sNewDBFile,string sPassword)
        {
            try
            {
                SetDbName(sNewDBFile,sPassword);
                using (SQLiteConnection con = new SQLiteConnection(m_sConnentionString))
                {
                    con.Open();

                    SQLiteCommand cmd = con.CreateCommand();
                    
                    cmd.CommandText = "SELECT name, password FROM membernames";
                    
                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    
                    while (rdr.Read())
                    {
                        string name = rdr.GetString(0);
                        Console.WriteLine("member: " + name);
                    }

                    con.Close();
                }       
            }
            catch (Exception)
            {
                return;
            }

        }

        /// <summary>
        /// Returns ProjectData objects for bookings whose start lies in the range, ordered by start
        /// time; any error is passed to the caller.
        /// </summary>
        public override ArrayList GetData(DateTime dtStart, DateTime dtEnd)
        {
            DateTime dtIn = default(DateTime);
            DateTime dtOut = default(DateTime);
            int nId = 0;
            string sComment = null;
            ArrayList arRetVal = new ArrayList();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {
                    string cmdText = null;
                    // Only the exact pair MinValue and MaxValue selects every row; any other pair,
                    // such as MinValue with a real end, goes through the BETWEEN filter.
                    if (dtStart == DateTime.MinValue && dtEnd == DateTime.MaxValue)
                    {
                        cmdText = "SELECT inTimeEx,outTimeEx,comment,id FROM planer ORDER BY 1;";
                    }
                    else
                    {
                        // BETWEEN is inclusive and compares text; "u" text has the form yyyy-MM-dd
                        // HH:mm:ssZ, which sorts in time order, so a range from 08:00 to 12:00 on
                        // one day includes a booking that starts exactly at 12:00.
                        cmdText = "SELECT inTimeEx,outTimeEx,comment,id FROM planer WHERE inTimeEx BETWEEN '" + dtStart.ToString("u") + "' AND '"
                        + dtEnd.ToString("u") + "' ORDER BY 1";
                    }

                    SQLiteCommand cmd = new SQLiteCommand(cmdText);
                    cmd.Connection = conn;

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {

                        while (rdr.Read())
                        {
                            // The trailing Z makes Convert.ToDateTime return local time;
                            // ToUniversalTime turns that back into the stored clock value with
                            // Kind Utc, so "10:00Z" comes out as 10:00 UTC.
                            dtIn = Convert.ToDateTime(rdr.GetString(0));
                            dtIn = dtIn.ToUniversalTime();
                            string sOutTime = rdr.GetString(1);
                            // An open booking, stored by Add with an empty outTimeEx, comes back
                            // with MinValue as its end; a NULL value would make GetString throw
                            // and end the whole call.
                            if (sOutTime == string.Empty)
                            {
                                dtOut = DateTime.MinValue;
                            }
                            else
                            {
                                dtOut = Convert.ToDateTime(sOutTime);
                                dtOut = dtOut.ToUniversalTime();
                            }

                            sComment = rdr.GetString(2);
                            nId = rdr.GetInt32(3);

                            // ProjectData belongs to the MySQL class, so both backends hand
                            // callers objects of the same type.
                            ProjectData pd = new ProjectData();
                            pd.Set(dtIn, dtOut, sComment, nId);
                            arRetVal.Add(pd);

                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }


            return arRetVal;
        }

        // adds a member but just with a name and password 
        public override void AddMember(string sName, string sPassword)
        {
            // Only name and password are set; every other column of the new row, id included,
            // stays NULL.
            string sbadd = "insert into membernames (name, password) values (@p0, @p1);";
            DoSqliteCommand(m_DBFile, sbadd, sName, sPassword);
        }

        public override void AddMember(string anrede, string personalnr, string vorname, string name, string groupname, string street, string country, string zip, string city, string tel1, string tel2, string fax, string mobile, string email, string position, string stellvertreter1,
            string stellvertreter2, string password, int color, int iCompanyStart, int iCompanyEnd, DateTime dtBirthday,string sStatistic)
        {
            try
            {
                // The column list must stay in the same order as the arguments in the call below:
                // for instance color is the nineteenth column and the nineteenth value, so moving
                // either alone would store values in the wrong columns.
                string sbadd = "insert into membernames (anrede,personalnr,vorname,name,groupname,street,country,zip,city,tel1,tel2,fax,mobile,email,position,stellvertreter1,stellvertreter2,password,color,company_start,company_end,birthday,stat) values ("
                + "@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22);";
                // The birthday is stored as current-culture text from ToString(), not in the "u"
                // format used for booking times. A failure is passed on to the caller.
                DoSqliteCommand(m_DBFile, sbadd, anrede, personalnr, vorname, name, groupname, street, country, zip, city, tel1,
                    tel2, fax, mobile, email, position, stellvertreter1, stellvertreter2, password, color, iCompanyStart, iCompanyEnd, dtBirthday.ToString(), sStatistic);
            }
            catch (Exception e)
            {
                throw e;
            }


        }


        /// <summary>
        /// Runs the text exactly as given on a new connection; ModifyOutdate, Delete and the Clear
        /// methods build their statements as plain text and rely on this overload.
        /// </summary>
        protected void DoSqliteCommand(string sFile, string sDo)
        {
                        
            using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
            {
                conn.Open();
                new SQLiteCommand(sDo, conn).ExecuteNonQuery();
                conn.Close();
            }
        }

        protected void DoSqliteCommand(string sFile, string sDo, params object[] aValues)
        {

            using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sDo, conn))
                {
                    AddParameters(cmd, aValues);
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Fills and returns a new DataTable from the query on a connection of its own; exceptions
        /// reach the caller, where GetMemberData turns them into null.
        /// </summary>
        public DataTable DoPullData(string sFile, string sDo)
        {

            DataTable rt = new DataTable();
         
            using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
            {

                conn.Open();
                using (SQLiteDataAdapter da = new SQLiteDataAdapter(new SQLiteCommand(sDo, conn)))
                {
                    da.Fill(rt);

                }
                conn.Close();
            }

            return rt;
            
        }

        public DataTable DoPullData(string sFile, string sDo, params object[] aValues)
        {

            DataTable rt = new DataTable();

            using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
            {

                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand(sDo, conn);
                AddParameters(cmd, aValues);
                using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
                {
                    da.Fill(rt);

                }
                conn.Close();
            }

            return rt;

        }

        // Get informations about the member
        public override DataTable GetMemberData(string sMember)
        {
            // Stays null when DoPullData throws, so callers get null on failure and a table on
            // success, which may hold no rows.
            DataTable rtDataTable = null;
            try
            {
                // Matches the surname exactly, so every member with that surname is returned;
                // ORDER BY 1 sorts these by anrede.
                string cmdText = "SELECT anrede, vorname, name, tel1, mobile, zip, city, street, email, color, image, image_name FROM membernames WHERE name = @p0 ORDER BY 1;";
                rtDataTable = DoPullData(m_DBFile, cmdText, sMember);
            }
            catch (Exception)
            {
                return rtDataTable;
            }


            return rtDataTable;
        }

        public override DataTable GetMemberData(string sAnrede,string sVorname,string sMember)
        {
            DataTable rtDataTable = null;
            try
            {
                string cmdText = "SELECT anrede, vorname, name, tel1, mobile, zip, city, street, email, color, image, image_name FROM membernames WHERE name = @p0 AND vorname = @p1 AND anrede = @p2 ORDER BY 1;";
                rtDataTable = DoPullData(m_DBFile, cmdText, sMember, sVorname, sAnrede);
            }
            catch (Exception)
            {
                return rtDataTable;
            }


            return rtDataTable;
        }



        /// <summary>
        /// Returns member names whose group contains sInGroup, either as bare surnames or as "name,
        /// vorname, anrede", with duplicates and empty strings left out.
        /// </summary>
        public override ArrayList GetMembersInGroup(string sInGroup,bool bAddNameAndVorname, bool bSortAsc)
        {
            ArrayList oRetVal = new ArrayList();

            try
            {
                string cmdText = null;
                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {
                    if (bSortAsc)
                    {
                        // The || operator joins the wildcards to the value, making a substring
                        // match: group "Team" matches "Team A" and "Old Team", and SQLite's LIKE
                        // ignores case for ASCII letters. A null sInGroup binds as '' and gives
                        // '%%', which matches every non-NULL groupname.
                        cmdText = "SELECT name, vorname, anrede FROM membernames WHERE groupname LIKE '%' || @p0 || '%' ORDER BY name ASC, vorname ASC;";
                    }
                    else
                    {
                        // Descending only sorts surnames; people with the same surname stay in
                        // ascending vorname order.
                        cmdText = "SELECT name, vorname, anrede FROM membernames WHERE groupname LIKE '%' || @p0 || '%' ORDER BY name DESC, vorname ASC;";
                    }


                    SQLiteCommand cmd = new SQLiteCommand(cmdText);
                    cmd.Connection = conn;
                    AddParameters(cmd, new object[] { sInGroup });

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {

                        while (rdr.Read())
                        {
                            string sName = rdr.GetString(0);
                            string sVorname = rdr.GetString(1);
                            string sAnrede = rdr.GetString(2);
                            string sReturn = sName;
                            if (bAddNameAndVorname)
                            {
                                // The "name, vorname, anrede" form is the one that ModifyOutdate
                                // and the single HolidaysAndEventsGet split at commas, so this
                                // text can go to them unchanged.
                                sReturn = sName + ", " + sVorname + ", " + sAnrede;
                            }

                            // With bAddNameAndVorname false, two people with the same surname
                            // collapse into one entry. ArrayList.Contains scans the list, so the
                            // work grows with the square of the row count.
                            if (!oRetVal.Contains(sReturn))
                            {
                                if (sReturn.Length > 0)
                                {
                                    oRetVal.Add(sReturn);

                                }

                            }
                        }
                    }
                    conn.Close();
                }

            }
            catch (SQLiteException e)
            {
                throw e;
            }

            return oRetVal;
        }

        /// <summary>
        /// Deletes every member row in one statement; failures reach the caller.
        /// </summary>
        public override void ClearAllMemberData()
        {

            try
            {
                DoSqliteCommand(m_DBFile, "DELETE FROM membernames");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override void ClearAllMemberData(string sGroupname)
        {

            try
            {
                // Matches groupname exactly, unlike the substring LIKE in GetMembersInGroup, so
                // passing "Team" does not delete members of "Team A".
                DoSqliteCommand(m_DBFile, "DELETE FROM membernames WHERE groupname = @p0", sGroupname);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        // just saves information
        public override void SaveMember(string anrede, string vorname, string name, string groupname, string tel1, string mobile, string Street,
            string City, string PLZ, string sImagename, string email = "")
        {
            try
            {
                // Always inserts and never updates, so saving the same person twice gives two
                // rows. The color column is not set here and stays NULL, which GetColorFromMember
                // turns into LightSeaGreen.
                string sAdd = "INSERT INTO membernames (anrede,vorname,name,groupname,tel1,mobile,street,city,zip,image_name,email) values("
                + "@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10);";
                DoSqliteCommand(m_DBFile, sAdd, anrede, vorname, name, groupname, tel1, mobile, Street, City, PLZ, sImagename, email);

            }
            catch (Exception e)
            {
                throw e;
            }
        }


        // cleares all other room date
        public override void ClearAllRoomData()
        {

            try
            {
                // Removes every room in one statement; failures reach the caller.
                DoSqliteCommand(m_DBFile, "DELETE FROM room");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reports failure as false instead of throwing; on success one row is added, even if a
        /// room with the same name already exists.
        /// </summary>
        public override bool RoomAdd(string name, string city, string street)
        {
            try
            {
                string sbadd = "insert into room (name,city,street) values (@p0,@p1,@p2);";
                DoSqliteCommand(m_DBFile, sbadd, name, city, street);
            }
            catch (Exception)
            {
                return false;
            }

            return true;

        }

        // Get informations about the room from all rooms
        public override DataTable GetRooms()
        {
            // Returns null when the query fails; SELECT * gives the columns name, city and street
            // as created in Fill.
            DataTable rtDataTable = null;
            try
            {
                string cmdText = "SELECT * FROM room;";
                rtDataTable = DoPullDataRooms(m_DBFile, cmdText);
            }
            catch (Exception)
            {
                return rtDataTable;
            }


            return rtDataTable;
        }

        /// <summary>
        /// Same work as the plain DoPullData: runs the text on a new connection and returns the
        /// filled DataTable.
        /// </summary>
        public override DataTable DoPullDataRooms(string sFile, string sDo)
        {

            DataTable rt = new DataTable();

            using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
            {

                conn.Open();
                using (SQLiteDataAdapter da = new SQLiteDataAdapter(new SQLiteCommand(sDo, conn)))
                {
                    da.Fill(rt);

                }
                conn.Close();
            }

            return rt;

        }


        /// <summary>
        /// Returns room names in the order SQLite returns them, since the query has no ORDER BY; a
        /// NULL name makes GetString throw, and the exception is rethrown.
        /// </summary>
        public override ArrayList GetRoomsAsList()
        {
            ArrayList oRetVal = new ArrayList();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {

                    SQLiteCommand cmd = new SQLiteCommand("SELECT name FROM room;");
                    cmd.Connection = conn;

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {

                        while (rdr.Read())
                        {
                            oRetVal.Add(rdr.GetString(0));
                        }
                    }
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return oRetVal;
        }

        public override ArrayList GetToDos()
        {
            ArrayList oRetVal = new ArrayList();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {

                    SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM todos;");
                    cmd.Connection = conn;

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {

                        while (rdr.Read())
                        {
                            oRetVal.Add(rdr.GetString(0));
                        }
                    }
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return oRetVal;
        }

        /// <summary>
        /// Deletes every to-do row in one statement; failures reach the caller.
        /// </summary>
        public override void ClearAlToDos()
        {

            try
            {
                DoSqliteCommand(m_DBFile, "DELETE FROM todos");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Failures are swallowed, so the caller cannot tell whether the entry was stored.
        /// </summary>
        public override void AddToDos(string sToDo)
        {
            try
            {
                string sbadd = "insert into todos (what) values (@p0);";
                DoSqliteCommand(m_DBFile, sbadd, sToDo);
            }
            catch (Exception)
            {
                return;
            }
        }

        // We have a 'Problem' if we check if a member has already an entry for the current timeperiod
        public override bool HasDoubleEntriesAndNotItself(string anrede, string vorname, string name, DateTime dtInWant, DateTime dtOutWant, ref DateTime dtFoundStart, ref DateTime dtFoundEnd, int id)
        {
            try
            {
                // A hit means the wanted range and an existing booking of the same person overlap:
                // the wanted start lies before its end and the wanted end after its start, with
                // times compared as "u" text. Bookings that only touch, such as 09:00–10:00
                // against a wanted 10:00–11:00, do not count. Excluding id keeps a booking that is
                // being moved from colliding with itself.
                string cmdText = "SELECT * FROM planer WHERE name = @p0 AND vorname = @p1 AND anrede = @p2 AND (id <> @p3) AND (@p4 < outTimeEx AND @p5 > inTimeEx)";

                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {
                    conn.Open();
                    using SQLiteCommand cmd = new SQLiteCommand(cmdText, conn);
                    // The order of values matches @p0 to @p5; both wanted times go in as "u" text,
                    // the same form Add stores, so the string comparisons line up.
                    AddParameters(cmd, new object[] { name, vorname, anrede, id, dtInWant.ToString("u"), dtOutWant.ToString("u") });
                    cmd.ExecuteNonQuery();
                    using SQLiteDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    while (rdr.Read())
                    {
                        // Positions 5 and 6 are inTimeEx and outTimeEx only while planer keeps the
                        // column order from Fill. An open booking has '' as outTimeEx, and no
                        // non-empty time text is less than '', so open bookings never count as a
                        // clash.
                        dtFoundStart = Convert.ToDateTime(rdr.GetString(5)).ToUniversalTime();
                        dtFoundEnd = Convert.ToDateTime(rdr.GetString(6)).ToUniversalTime();
                        // Returns on the first row found; leaving the using blocks disposes the
                        // reader, command and connection.
                        return true;
                    }
                    conn.Close();
                }


            }
            catch (Exception e)
            {
                throw e;
            }

            return false;
        }

        /// <summary>
        /// Returns the start of the first open booking for that surname, or MinValue when none is
        /// open. As in GetData, the parsed time is passed through ToUniversalTime.
        /// </summary>
        public override DateTime GetInTimeAndNotOut(string sSelectedMember)
        {
            DateTime dtRetValue = DateTime.MinValue;

            try
            {
                // Matches on surname only; when two open bookings share a surname, the first row
                // SQLite returns decides the result.
                string cmdText = "SELECT inTimeEx FROM planer WHERE name = @p0 AND outTimeEx = ''";

                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {
                    conn.Open();
                    using SQLiteCommand cmd = new SQLiteCommand(cmdText, conn);
                    AddParameters(cmd, new object[] { sSelectedMember });
                    cmd.ExecuteNonQuery();
                    using SQLiteDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    while (rdr.Read())
                    {
                        return Convert.ToDateTime(rdr.GetString(0)).ToUniversalTime();

                    }
                    conn.Close();
                }


            }
            catch (Exception e)
            {
                throw e;
            }
            return dtRetValue;

        }

        /// <summary>
        /// Closes a person's open booking in three steps: set the comment, set the duration in
        /// seconds, then set the end time.
        /// </summary>
        public override void ModifyMemberOutdate(string sMemberToFind, DateTime dtOutToSet, string sComment)
        {

            try
            {
                string cmdText = "UPDATE planer SET comment = @p0 WHERE name = @p1 AND outTimeEx = ''";
                // The comment step comes first, while outTimeEx is still '' and the row can still
                // be found by that test.
                DoSqliteCommand(m_DBFile, cmdText, sComment, sMemberToFind);

                DateTime dtInTime = GetInTimeAndNotOut(sMemberToFind);
                // Example: an open booking starting at 08:00 closed at 16:30 gives 30600 seconds.
                // With no open booking, dtInTime is MinValue and the difference is huge, but the
                // updates below then match no row.
                long diff = (long)(dtOutToSet - dtInTime).TotalSeconds;

                cmdText = "UPDATE planer SET diff = @p0 WHERE name = @p1 AND outTimeEx = ''";
                DoSqliteCommand(m_DBFile, cmdText, diff, sMemberToFind);

                 // Must stay last: once outTimeEx is set, the test outTimeEx = '' no longer finds
                 // the row, so running this step earlier would make the comment and diff updates
                 // miss it.
                 cmdText = "UPDATE planer SET outTimeEx = @p0 WHERE name = @p1 AND outTimeEx = ''";
                 DoSqliteCommand(m_DBFile, cmdText, dtOutToSet.ToString("u"), sMemberToFind);

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override void ModifyOutdate(int nID, DateTime dtNewInTime, DateTime dtNewOutTime)
        {

            try
            {
                // The id is written as quoted text; SQLite converts it for the comparison with the
                // INTEGER id column, so id = '5' finds row 5. Both times are stored as "u" text.
                string cmdText = "UPDATE planer SET outTimeEx = '" + dtNewOutTime.ToString("u") + "',  inTimeEx = '" + dtNewInTime.ToString("u") + "' WHERE id = '" + nID + "'";
                DoSqliteCommand(m_DBFile,cmdText);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Moves a booking to new times and, depending on the mode, to another room, handler or
        /// person.
        /// </summary>
        public override void ModifyOutdate(int nID, string sMember, DateTime dtNewInTime, DateTime dtNewOutTime, DB_Connect.ToDisplay toDisplay)
        {


            // sMember is expected as "name, vorname, anrede"; for example "Name, Vorname, Anrede"
            // splits into three parts that are trimmed below. With fewer than three parts all
            // three stay empty.
            string[] sSplits = sMember.Split(',');
            string sVorname = string.Empty;
            string sAnrede = string.Empty;
            string sName = string.Empty;
            string cmdText = string.Empty;
            object[] aValues = new object[0];
            if (sSplits.Count() > 2)
            {
                sAnrede = sSplits[2].Trim();
                sVorname = sSplits[1].Trim();
                sName = sSplits[0].Trim();
            }

            if (toDisplay == ToDisplay.Mode_1)
            {
                // Mode_1 stores the whole sMember text, untrimmed, as the room.
                cmdText = "UPDATE planer SET outTimeEx = @p0,  raum = @p1,  inTimeEx = @p2 WHERE id = @p3";
                aValues = new object[] { dtNewOutTime.ToString("u"), sMember, dtNewInTime.ToString("u"), nID };
            }
            else if (toDisplay == DB_Connect.ToDisplay.Mode_2)
            {
                // Mode_2 stores the whole sMember text, untrimmed, as the handler.
                cmdText = "UPDATE planer SET outTimeEx = @p0,  behandler = @p1,  inTimeEx = @p2 WHERE id = @p3";
                aValues = new object[] { dtNewOutTime.ToString("u"), sMember, dtNewInTime.ToString("u"), nID };
            }

            if (toDisplay == DB_Connect.ToDisplay.Mode_3)
            {
                // Mode_3 writes the three split parts to the person columns; when sMember had
                // fewer than three parts, these are empty strings.
                cmdText = "UPDATE planer SET outTimeEx = @p0,  name = @p1,  vorname = @p2,  anrede = @p3,  inTimeEx = @p4 WHERE id = @p5";
                aValues = new object[] { dtNewOutTime.ToString("u"), sName, sVorname, sAnrede, dtNewInTime.ToString("u"), nID };
            }
            try
            {
                DoSqliteCommand(m_DBFile, cmdText, aValues);
            }
            catch (Exception e)
            {
                throw e;
            }

        }



        /// <summary>
        /// Stores nothing and always reports false; only the string overload below changes a row.
        /// </summary>
        public override bool ModifyMemberImageName(string anrede, string vorname, string name, byte[] ImageData)
        {
            return false;
        }
        /// <summary>
        /// Returns true whenever no SQLiteException was raised, even if no member matched; other
        /// exceptions go straight to the caller.
        /// </summary>
        public override bool ModifyMemberImageName(string anrede, string vorname, string name, string sImage)
        {

            try
            {
                string sCmd = "UPDATE membernames SET  image_name = @p0 WHERE name = @p1 AND vorname = @p2 AND anrede = @p3";
                DoSqliteCommand(m_DBFile, sCmd, sImage, name, vorname, anrede);
            }
            catch (SQLiteException e)
            {
                throw e;
            }

            return true;
        }


        /// <summary>
        /// Inserts one booking row with times as "u" text.
        /// </summary>
        public override void Add(string anrede, string vorname, string name, string fromgroup, DateTime inTime, DateTime outTime, int ManualDatasetEntry, string comment, string location, string work1, string work2, int colorDS, bool bDoShiftTest, string sBehandler, string sRoom, string sToDo, bool bTestForDataAndDelete = true)
        {
            string sTimeOut = string.Empty;



            // Example: in 09:00 and out 10:30 give 5400 seconds.
            long diff = (long)(outTime - inTime).TotalSeconds;

            // An out time of MinValue marks an open booking: diff becomes 0 and outTimeEx stays
            // '', the value GetInTimeAndNotOut and ModifyMemberOutdate look for.
            if (outTime == DateTime.MinValue)
            {
                diff = 0;
            }
            else
            {
                sTimeOut = outTime.ToString("u");
            }
         

            // id is left out so SQLite assigns it; the sixteen values bind in order to @p0 through
            // @p15.
            string sbadd = "insert into planer (anrede,vorname,name,fromgroup,inTimeEx,outTimeEx,ManualDatasetEntry,diff,comment,location,work1,work2,color,behandler,raum,todo) values ("
                + "@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15);";
            DoSqliteCommand(m_DBFile, sbadd, anrede, vorname, name, fromgroup,
                inTime.ToString("u"), sTimeOut, ManualDatasetEntry, diff, comment, location, work1, work2, colorDS, sBehandler, sRoom, sToDo);
        }


        /// <summary>
        /// Stores the colour as an integer after converting it from a WPF colour through Util;
        /// GetColorFromMember reads it back with Util.ConvertIntToColor. Every row with that name,
        /// vorname and anrede is updated.
        /// </summary>
        public override void ModifyMemberColor(string sName, string sVorname, string sAnrede, Color colorNew)
        {
            try
            {
                int iToSet = Util.ConvertColorToInt(Util.ConvertMediaToSystemColor(colorNew));

                string sCmd = "UPDATE membernames SET color = @p0 WHERE name = @p1 AND vorname = @p2 AND anrede = @p3";
                DoSqliteCommand(m_DBFile, sCmd, iToSet, sName, sVorname, sAnrede);

            }
            catch (Exception e)
            {
                throw e;
            }


        }




        /// <summary>
        /// Returns true when the update ran without an exception, even if no booking had that id;
        /// failures are rethrown.
        /// </summary>
        public override bool ModifyComment(int nID, string sComment)
        {

            try
            {
                string sCmd = "UPDATE planer SET  comment = @p0 WHERE id = @p1";
                DoSqliteCommand(m_DBFile, sCmd, sComment, nID);

            }
            catch (Exception e)
            {
                throw e;
            }
            return true;

        }



        /// <summary>
        /// Deletes the booking with that id; an unknown id deletes nothing, and failures are
        /// swallowed.
        /// </summary>
        public override void Delete(int id)
        {

            try
            {
                string badd = "DELETE FROM planer WHERE id = '" + id +"'";
                DoSqliteCommand(m_DBFile,badd);
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Collects the bookings that start in a range, optionally for one group, as
        /// HolidaysAndEventsEx objects coloured by handler, by customer or with a fixed colour.
        /// </summary>
        public override  List<HolidaysAndEventsEx> HolidaysAndEventsGet(string sGroupToMatch, DateTime dtFrom, DateTime dtTo,bool bAddVorname,DB_Connect.BehandlerKunde behandlerKunde)
        {
            List<HolidaysAndEventsEx> vRetList = new List<HolidaysAndEventsEx>();

            try
            {

                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {
                    string cmdText = null;
                    object[] aValues = new object[0];
                    // An empty group selects all groups with no ORDER BY; otherwise fromgroup must
                    // match exactly and rows come by surname descending. Only the start time is
                    // tested, so a booking that starts before dtFrom but runs into the range is
                    // left out.
                    if (sGroupToMatch.Length == 0)
                    {
                        cmdText = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE inTimeEx BETWEEN '" + dtFrom.ToString("u") + "' AND '" + dtTo.ToString("u") + "'";
                    }
                    else
                    {
                        cmdText = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE fromgroup = @p0 AND inTimeEx BETWEEN '" + dtFrom.ToString("u") + "' AND '" + dtTo.ToString("u") + "' ORDER BY name DESC";
                        aValues = new object[] { sGroupToMatch };
                    }

                    SQLiteCommand cmd = new SQLiteCommand(cmdText);
                    cmd.Connection = conn;
                    AddParameters(cmd, aValues);

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            string sMemberKunde;
                            string sVornameKunde;
                            string sAnredeKunde;
                            string sBehandler;
                            string sCommentKunde;
                            string sWork2Kunde;
                            string sZimmer;
                            string sToDo;
                            string sAnredeBehandler;
                            string sVornameBehandler;
                            DateTime dtIn, dtOut;
                            dtOut = default(DateTime);
                            int nId = -1;
                            // Any failure while reading a row skips that row: a NULL column, or an
                            // open booking whose empty outTimeEx makes Convert.ToDateTime throw.
                            // Open bookings therefore never appear in this list.
                            try
                            {
                                // The handler's anrede and vorname start as the customer's, and
                                // only the split below replaces them.
                                sAnredeBehandler = sAnredeKunde = rdr.GetString(0);
                                sVornameBehandler = sVornameKunde = rdr.GetString(1);
                                sMemberKunde = rdr.GetString(2);
                                dtIn = Convert.ToDateTime(rdr.GetString(3)).ToUniversalTime();
                                dtOut = Convert.ToDateTime(rdr.GetString(4)).ToUniversalTime();
                                sCommentKunde = rdr.GetString(5);
                                sWork2Kunde = rdr.GetString(6);
                                nId = rdr.GetInt32(7);
                                sBehandler = rdr.GetString(8);
                                sZimmer = rdr.GetString(9);
                                sToDo = rdr.GetString(10);


                            }
                            catch (Exception)
                            {
                                continue;

                            }

                            string sWork1 = sWork2Kunde;
                            HolidaysAndEventsEx.eWhat eWhat1 = HolidaysAndEventsEx.eWhat.full;
                            // work2 holds "label,code": "X,M" gives label "X" and morning, code
                            // "A" afternoon, "E" minute, while any other or missing code keeps
                            // full. Parts after the second are ignored.
                            if (sWork2Kunde.Length != 0)
                            {
                                string[] sSplitWhat1 = sWork1.Split(',');
                                sWork1 = sSplitWhat1[0];
                                if (sSplitWhat1.Count() > 1)
                                {
                                    if (sSplitWhat1[1] == "M")
                                    {
                                        eWhat1 = HolidaysAndEventsEx.eWhat.morning;
                                    }
                                    else if ((sSplitWhat1[1] == "A"))
                                    {
                                        eWhat1 = HolidaysAndEventsEx.eWhat.afternoon;
                                    }
                                    else if ((sSplitWhat1[1] == "E"))
                                    {
                                        eWhat1 = HolidaysAndEventsEx.eWhat.minute;
                                    }
                                }
                            }

                            string sMember = sMemberKunde;
                            if (bAddVorname)
                            {
                                // Gives the same "name, vorname, anrede" form that the
                                // single-booking overload splits.
                                sMember = sMemberKunde + ", " + sVornameKunde + ", " + sAnredeKunde;
                            }

                            string sNameBehandler = string.Empty;
                            try
                            {
                                // behandler uses the same "name, vorname, anrede" form. Its parts
                                // go in that order to GetColorFromMember's name, vorname and
                                // anrede parameters, which trims the space left after each comma.
                                // Without three parts, the lookup uses the customer's anrede and
                                // vorname with an empty name.
                                string[] sSplits = sBehandler.Split(',');
                                if (sSplits.Count() > 2)
                                {
                                    sAnredeBehandler = sSplits[2];
                                    sVornameBehandler = sSplits[1];
                                    sNameBehandler = sSplits[0];
                                }
                            }
                            catch(Exception)
                            {
                                continue;
                            }
              

                            // AliceBlue is kept when behandlerKunde is neither Behandler nor
                            // Kunde. Each colour lookup opens its own connection while this reader
                            // is still open.
                            Color colorBk = Colors.AliceBlue;
                            if (behandlerKunde == DB_Connect.BehandlerKunde.Behandler)
                            {
                                colorBk = GetColorFromMember(sAnredeBehandler, sVornameBehandler, sNameBehandler);

                            }
                            else if (behandlerKunde == DB_Connect.BehandlerKunde.Kunde)
                            {
                                colorBk = GetColorFromMember(sAnredeKunde, sVornameKunde, sMemberKunde);
                            }

                            vRetList.Add(new HolidaysAndEventsEx(sMember, dtIn, dtOut, sWork1, eWhat1,colorBk, sCommentKunde, nId,sBehandler,sZimmer,sToDo));
                        }
                    }
                    conn.Close();
                }



            }
            catch (Exception e)
            {

                throw e;
            }

            return vRetList;
        }


        /// <summary>
        /// Compares only the first characters of the two member names: 0 when w1's is lower,
        /// otherwise 1, so it never returns a negative value. An empty member name makes the index
        /// throw.
        /// </summary>
        static int SortListDT(HolidaysAndEventsEx w1, HolidaysAndEventsEx w2)
        {

            char c1 = w1.Member()[0];
            char c2 = w2.Member()[0];
            if (c1 < c2)
            {
                return 0;
            }

            return 1;
        }

       
        /// <summary>
        /// Returns the booking that covers the moment dt for a room, a handler or a person, or null
        /// when there is none.
        /// </summary>
        public override  HolidaysAndEventsEx HolidaysAndEventsGet(string sNameFrom, DateTime dt, DB_Connect.ToDisplay toDisplay)
        {

            // An empty name returns null without touching the database.
            if (sNameFrom.Length == 0)
            {
                return null;
            }

            string sNameToMatch = "";
            string sVornameToMatch = "";
            string sAnredeToMatch = "";

            string[] sSplits = sNameFrom.Split(',');

            // Only exactly three parts fill the match values; "A, B" leaves them empty, so Mode_3
            // then finds only rows whose name fields are empty strings.
            if ( sSplits != null  &&  sSplits.Count() == 3)
            {
                sNameToMatch = sSplits[0].Trim();
                sVornameToMatch = sSplits[1].Trim();
                sAnredeToMatch = sSplits[2].Trim();
            }

            try
            {
                string cmdText = string.Empty;
                object[] aValues = new object[0];
                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {

                   
                    // Mode_1 and Mode_2 compare raum or behandler with the whole untrimmed
                    // sNameFrom, so it must be the exact text that ModifyOutdate stored.
                    if(toDisplay == ToDisplay.Mode_1)
                    {
                        // The test is inclusive at both ends, so dt equal to the start or the end
                        // still matches; an open booking has '' as outTimeEx, which is never >= a
                        // time text, so it is never found.
                        cmdText = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE raum = @p0 AND inTimeEx <= '" + dt.ToString("u") + "' AND outTimeEx >= '" + dt.ToString("u") + "'";
                        aValues = new object[] { sNameFrom };
                    }
                    else if (toDisplay == DB_Connect.ToDisplay.Mode_2)
                    {
                        cmdText = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE behandler = @p0 AND inTimeEx <= '" + dt.ToString("u") + "' AND outTimeEx >= '" + dt.ToString("u") + "'";
                        aValues = new object[] { sNameFrom };
                    }
                    if (toDisplay == DB_Connect.ToDisplay.Mode_3)
                    {
                        cmdText = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE name = @p0 AND vorname = @p1 AND anrede = @p2 AND inTimeEx <= '" + dt.ToString("u") + "' AND outTimeEx >= '" + dt.ToString("u") + "'";
                        aValues = new object[] { sNameToMatch, sVornameToMatch, sAnredeToMatch };
                    }



                    SQLiteCommand cmd = new SQLiteCommand(cmdText);
                    cmd.Connection = conn;
                    AddParameters(cmd, aValues);

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            string sMember;
                            string sVorname;
                            string sAnrede;
                            DateTime dtIn, dtOut;
                            dtOut = new DateTime();
                            int nId = -1;
                            try
                            {
                                sAnrede = rdr.GetString(0);
                                sVorname = rdr.GetString(1);
                                sMember = rdr.GetString(2);
                                // A FormatException from either date skips the row; other
                                // exceptions end the call and are rethrown.
                                dtIn = Convert.ToDateTime(rdr.GetString(3));
                                dtIn = dtIn.ToUniversalTime();
                                dtOut = Convert.ToDateTime(rdr.GetString(4));
                                dtOut = dtOut.ToUniversalTime();
                            }
                            catch (System.FormatException)
                            {
                                continue;
                            }
                            string sComment = rdr.GetString(5);
                            string sWork2 = rdr.GetString(6);
                            nId = rdr.GetInt32(7);
                            string sBehandler = rdr.GetString(8);
                            string sZimmer = rdr.GetString(9);
                            string sToDo = rdr.GetString(10);

                            string sWork1 = sWork2;
                            HolidaysAndEventsEx.eWhat eWhat1 = HolidaysAndEventsEx.eWhat.full;
                            if (sWork2.Length != 0)
                            {
                                string[] sSplitWhat1 = sWork1.Split(',');
                                sWork1 = sSplitWhat1[0];
                                if (sSplitWhat1.Count() > 1)
                                {
                                    if (sSplitWhat1[1] == "M")
                                    {
                                        eWhat1 = HolidaysAndEventsEx.eWhat.morning;
                                    }
                                    else if ((sSplitWhat1[1] == "A"))
                                    {
                                        eWhat1 = HolidaysAndEventsEx.eWhat.afternoon;
                                    }
                                    else if ((sSplitWhat1[1] == "E"))
                                    {
                                        eWhat1 = HolidaysAndEventsEx.eWhat.minute;
                                    }
                                }
                            }

                            sMember = sMember + ", " + sVorname + ", " + sAnrede;

                            // The first matching row is returned; the explicit Close comes before
                            // the using blocks dispose the reader and connection.
                            conn.Close();
                            // Colours the result with GetColorFromEvent, which here always gives
                            // Orange, not the member colours used by the list overload.
                            return new HolidaysAndEventsEx(sMember, dtIn, dtOut, sWork1, eWhat1, GetColorFromEvent(sWork1), sComment, nId,sBehandler,sZimmer,sToDo);

                        }
                    }
                    conn.Close();
                }

            }
            catch (Exception e)
            {

                throw e;
            }

            // Reached when no row matched, so callers must handle null.
            return null;
        }


        /// <summary>
        /// Looks up a member's stored colour by the exact name, vorname and anrede after trimming
        /// each of them.
        /// </summary>
        public override Color GetColorFromMember(string anrede,string vorname,string name)
        {
            Color colorRetVal;
            // The default Color has all four channels at zero, so it comes back as transparent
            // black when no member matches.
            colorRetVal = new Color();

            // Trimming removes the spaces left after the commas when callers split "name, vorname,
            // anrede" without trimming; a null argument throws here.
            name = name.Trim();
            vorname = vorname.Trim();
            anrede = anrede.Trim();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(m_sConnentionString))
                {
                    SQLiteCommand cmd = new SQLiteCommand("SELECT color FROM membernames WHERE name = @p0 AND vorname = @p1 AND anrede = @p2");
                    cmd.Connection = conn;
                    AddParameters(cmd, new object[] { name, vorname, anrede });

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            try
                            {
                                // LightSeaGreen stands for a member whose color column is NULL, as
                                // with rows from SaveMember; when several rows match, the last one
                                // read decides the result.
                                colorRetVal = Colors.LightSeaGreen;
                                if (!rdr.IsDBNull(0))
                                {
                                    colorRetVal = Util.ConvertIntToColor(rdr.GetInt32(0));
                                }
                            }
                            catch (System.FormatException)
                            {
                            }
                        }
                    }
                    conn.Close();

                }

            }
            catch (Exception e)
            {
                throw e;
            }

            return colorRetVal;
        }



        /// <summary>
        /// Returns the file set by the last SetDbName, or "" before Fill or Read ran.
        /// </summary>
        public override string getFilePath()
        {
            return m_DBFile;
        }

        /// <summary>
        /// Uses the standard DateTime conversion: a value of Kind Local or Unspecified is shifted
        /// by the machine's time zone, and a Utc value is kept.
        /// </summary>
        public override DateTime ConvertToUniversalTime(DateTime dt)
        {
            return dt.ToUniversalTime();
        }



        /// <summary>
        /// Returns Orange whatever the event text is.
        /// </summary>
        private Color GetColorFromEvent(string sEvent)
        {

            return Colors.Orange;

        }

        /// <summary>
        /// Set only in SetDbName; passed on to the command helpers and returned by getFilePath.
        /// </summary>
        private string m_DBFile = "";

        /// <summary>
        /// Built only in SetDbName and used by every connection this class opens.
        /// </summary>
        string m_sConnentionString = "";

 

        /// <summary>
        /// Set only in SetDbName; SetPassword reaches it through that method.
        /// </summary>
        string m_sPassword = string.Empty;
    }
}
