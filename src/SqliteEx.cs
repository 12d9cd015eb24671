/*
 * Stores a room and appointment planner in one SQLite file, with tables for bookings (planer),
 * people (membernames), groups, rooms and to-do texts. SetDbName builds the connection string that
 * every later call uses, so Fill, Read or SetPassword must run before any other method reaches the
 * file. Each operation opens its own connection, runs one statement or reader, and closes it
 * again; no connection or transaction is kept between calls. Times are written as text in the "u"
 * pattern, compared as text in SQL, and read back with Convert.ToDateTime plus ToUniversalTime,
 * while an empty outTimeEx marks a booking that has not ended. A person is identified by name,
 * vorname and anrede, often joined as "name, vorname, anrede".
 */
namespace Raumplaner2
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;

    using static DB_Connect;
    using ProjectData = DB_MySql.ProjectData;

    using System.Windows.Media;

    /// <summary>
    /// Wraps one SQLite planner file. The path and password set through SetDbName are the only
    /// state shared between calls, and every query method builds its own connection from the
    /// resulting connection string.
    /// </summary>
    public class SqliteEx
    {
        public PersonIs _whatPerson;

        /// <summary>
        /// Path of the current database file, set together with the password by SetDbName. Helpers
        /// receive it as their sFile argument, but the connection they open always comes from
        /// m_sConnentionString.
        /// </summary>
        private string m_DBFile = "";

        /// <summary>
        /// Connection string built by SetDbName from m_DBFile and m_sPassword. It stays empty until
        /// Fill, Read or SetPassword has run, so a query before that has no file to open.
        /// </summary>
        private string m_sConnentionString = "";
        /// <summary>
        /// Password that is part of the current connection string; SetPassword only changes it
        /// after the file has been re-keyed.
        /// </summary>
        private string m_sPassword = string.Empty;

        /// <summary>
        /// Returns the path last given to SetDbName, through Fill, Read or SetPassword.
        /// </summary>
        public string getFilePath()
        {
            return this.m_DBFile;
        }

        /// <summary>
        /// Runs one non-query statement on a connection the caller has already opened and still
        /// owns. Fill relies on this to create all tables through a single connection.
        /// </summary>
        protected void DoCmd(SQLiteConnection con, string sql)
        {
            using (SQLiteCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the password that the current connection string uses.
        /// </summary>
        public string GetPassword()
        {
            return this.m_sPassword;
        }

        /// <summary>
        /// Opens with the current connection string, which still holds the password the file was
        /// opened with, then re-keys the file to sPassword; then the connection string and
        /// m_sPassword take the new password. Any failure is ignored, and the old password stays.
        /// </summary>
        public void SetPassword(string sPassword)
        {
            try
            {
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    cnn.Open();
                    // Re-keys the open file while the connection was opened with the old password;
                    // only if this succeeds does the next step store the new password.
                    cnn.ChangePassword(sPassword);
                    cnn.Close();
                }
                // Same path, new password: rebuilds the connection string so later calls open the
                // file with the key it now has.
                this.SetDbName(this.m_DBFile, sPassword);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores path and password and builds the connection string from them. With an empty
        /// password the string has no Password part and carries New=True; otherwise it carries
        /// Password with the given text. For example, "plan.db" with "" gives "Data
        /// Source=plan.db;Version=3;New=True;". A null password throws at the Length test before
        /// anything is stored in the connection string.
        /// </summary>
        private void SetDbName(string sDBFile, string sPassword)
        {
            this.m_DBFile = sDBFile;
            this.m_sPassword = sPassword;

            if (sPassword.Length == 0)
            {
                this.m_sConnentionString = "Data Source=" + this.m_DBFile + ";Version=3;New=True;";
            }
            else
            {
                this.m_sConnentionString = "Data Source=" + this.m_DBFile + ";Version=3;Password =" + this.m_sPassword + ";";
            }
        }

        /// <summary>
        /// Builds a named parameter, turning null into an empty string. Text columns written
        /// through it therefore never hold NULL, which the readers depend on when they call
        /// GetString on those columns.
        /// </summary>
        private static SQLiteParameter Param(string sName, string sValue)
        {
            return new SQLiteParameter(sName, sValue ?? string.Empty);
        }

        // neue Datei erzeugen
        public void Fill(string sNewDBFile, string sPassword)
        {
            try
            {
                this.SetDbName(sNewDBFile, sPassword);

                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    cnn.Open();
                    DoCmd(cnn, "CREATE TABLE todos(what TEXT);");
                    DoCmd(cnn, "CREATE TABLE room(name TEXT, city TEXT, street TEXT);");

                    // planer.id is declared INTEGER with PRIMARY KEY(id), which makes it SQLite's
                    // rowid alias, so Add can leave id out and SQLite assigns a new number to
                    // every inserted booking.
                    DoCmd(
                        cnn,
                        "CREATE TABLE planer (id INTEGER, anrede TEXT, vorname TEXT, name TEXT, "
                        + "fromgroup TEXT, inTimeEx TIMESTAMP, outTimeEx TIMESTAMP, ManualDatasetEntry INTEGER, diff INTEGER, comment TEXT, "
                        + "location TEXT, work1 TEXT, work2 TEXT, color INTEGER, behandler TEXT, raum TEXT, kunde TEXT, todo TEXT, PRIMARY KEY(id));");

                    DoCmd(
                        cnn,
                        "CREATE TABLE membernames( id INTEGER, anrede TEXT, personalnr TEXT, vorname TEXT, name TEXT, groupname TEXT, street TEXT, country TEXT, zip TEXT, city "
                        + "TEXT, tel1 TEXT, tel2 TEXT, fax TEXT, mobile TEXT, picture TEXT, email TEXT, position TEXT, stellvertreter1 TEXT, stellvertreter2 TEXT, password TEXT, color INTEGER, sum INTEGER, company_start INTEGER, company_end INTEGER, birthday DATE, break TEXT, stat TEXT, report TEXT, image BLOB, image_name TEXT);");

                    DoCmd(
                        cnn,
                        "CREATE TABLE groupnames( groupname TEXT, admin_password TEXT, holidayeventsfile TEXT, ban_on_leave_start DATE, ban_on_leave_end DATE, min_at_office TEXT, shift_start DATE, shift_end DATE);");

                    cnn.Close();
                }
            }
            catch (SQLiteException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sets path and password and then lists member names on the console. The path and
        /// connection string are stored before the file is opened, so the object points at the file
        /// even when opening or reading fails; any such failure is swallowed.
        /// </summary>
        public void Read(string sNewDBFile, string sPassword)
        {
            try
            {
                this.SetDbName(sNewDBFile, sPassword);

                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    cnn.Open();

                    SQLiteCommand cmd = cnn.CreateCommand();
                    cmd.CommandText = "SELECT name, password FROM membernames";

                    SQLiteDataReader rdr = cmd.ExecuteReader();

                    while (rdr.Read())
                    {
                        // Only the name column is used; the password column selected with it is
                        // not read.
                        string sName = rdr.GetString(0);
                        Console.WriteLine("member: " + sName);
                    }

                    cnn.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs one non-query statement on a fresh connection opened from m_sConnentionString.
        /// </summary>
        protected void DoSqliteCommand(string sFile, string sDo)
        {
            using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
            {
                cnn.Open();
                new SQLiteCommand(sDo, cnn).ExecuteNonQuery();
                cnn.Close();
            }
        }

        /// <summary>
        /// Same as the overload above, with the given parameters attached to the command before it
        /// runs; statements mix these named parameters with values placed directly into the text.
        /// </summary>
        protected void DoSqliteCommand(string sFile, string sDo, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
            {
                cnn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sDo, cnn))
                {
                    cmd.Parameters.AddRange(parameters);
                    cmd.ExecuteNonQuery();
                }
                cnn.Close();
            }
        }

        /// <summary>
        /// Runs a query and returns all rows in a new DataTable whose columns are named after the
        /// SELECT list. An empty result gives a table with columns and no rows.
        /// </summary>
        public DataTable DoPullData(string sFile, string sDo)
        {
            DataTable retDS = new DataTable();

            using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
            {
                cnn.Open();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(new SQLiteCommand(sDo, cnn)))
                {
                    adapter.Fill(retDS);
                }
                cnn.Close();
            }

            return retDS;
        }

        /// <summary>
        /// Parameterized form of DoPullData; GetMemberData uses it to match people by name.
        /// </summary>
        public DataTable DoPullData(string sFile, string sDo, params SQLiteParameter[] parameters)
        {
            DataTable retDS = new DataTable();

            using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
            {
                cnn.Open();
                SQLiteCommand cmd = new SQLiteCommand(sDo, cnn);
                cmd.Parameters.AddRange(parameters);
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    adapter.Fill(retDS);
                }
                cnn.Close();
            }

            return retDS;
        }

        /// <summary>
        /// Inserts one booking. Text fields go through parameters, while both times,
        /// ManualDatasetEntry, the length in seconds and the color are written into the statement
        /// text. The kunde column is not set, and id is assigned by SQLite.
        /// </summary>
        public void Add(
            string anrede,
            string vorname,
            string name,
            string fromgroup,
            DateTime inTime,
            DateTime outTime,
            int ManualDatasetEntry,
            string comment,
            string location,
            string work1,
            string work2,
            int colorDS,
            bool bDoShiftTest,
            string sBehandler,
            string sRoom,
            string sToDo,
            bool bTestForDataAndDelete = true)
        {
            string sOutTime = string.Empty;
            // Length of the booking in whole seconds, stored in diff; for example 08:00 to 09:30
            // gives 5400.
            long sec = (long)(outTime - inTime).TotalSeconds;

            // outTime equal to MinValue means the booking is still open: diff becomes 0 and
            // outTimeEx stays '', the marker that GetInTimeAndNotOut and ModifyMemberOutdate
            // search for.
            if (outTime == DateTime.MinValue)
            {
                sec = 0;
            }
            else
            {
                // The "u" pattern writes the clock value with a trailing Z and no time zone
                // conversion, as "yyyy-MM-dd HH:mm:ssZ"; this fixed width is what makes the text
                // comparisons in the queries follow time order.
                sOutTime = outTime.ToString("u");
            }

            string s = "insert into planer (anrede,vorname,name,fromgroup,inTimeEx,outTimeEx,ManualDatasetEntry,diff,comment,location,work1,work2,color,behandler,raum,todo) values ("
                       + "@anrede,@vorname,@name,@fromgroup,'" + inTime.ToString("u") + "','" + sOutTime + "'," + ManualDatasetEntry + ","
                       + sec + ",@comment,@location,@work1,@work2," + colorDS + ",@behandler,@raum,@todo);";

            this.DoSqliteCommand(
                this.m_DBFile,
                s,
                Param("@anrede", anrede),
                Param("@vorname", vorname),
                Param("@name", name),
                Param("@fromgroup", fromgroup),
                Param("@comment", comment),
                Param("@location", location),
                Param("@work1", work1),
                Param("@work2", work2),
                Param("@behandler", sBehandler),
                Param("@raum", sRoom),
                Param("@todo", sToDo));
        }

        /// <summary>
        /// Returns the start of an open booking (outTimeEx '') for the given name, or MinValue when
        /// there is none. Only the name column is matched, and if several rows qualify the first
        /// one the reader returns is used.
        /// </summary>
        public DateTime GetInTimeAndNotOut(string sSelectedMember)
        {
            DateTime inTime = DateTime.MinValue;

            try
            {
                string sSelect = "SELECT inTimeEx FROM planer WHERE name = @name AND outTimeEx = ''";

                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    cnn.Open();
                    using SQLiteCommand cmd = new SQLiteCommand(sSelect, cnn);
                    cmd.Parameters.Add(Param("@name", sSelectedMember));
                    cmd.ExecuteNonQuery();
                    using SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    while (reader.Read())
                    {
                        // As in GetData, ToUniversalTime gives back the clock value that Add
                        // wrote.
                        inTime = Convert.ToDateTime(reader.GetString(0)).ToUniversalTime();
                        break;
                    }
                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return inTime;
        }

        /// <summary>
        /// Closes the open bookings of a person: sets the comment, computes the length from the
        /// stored start, writes diff, and sets the end time last. All three updates select rows by
        /// outTimeEx = '', so the end time has to be written last; written earlier, the other
        /// updates would find no row.
        /// </summary>
        public void ModifyMemberOutdate(string sMemberToFind, DateTime dtOutToSet, string sComment)
        {
            try
            {
                string s = "UPDATE planer SET comment = @comment WHERE name = @name AND outTimeEx = ''";
                DoSqliteCommand(m_DBFile, s, Param("@comment", sComment), Param("@name", sMemberToFind));

                // Read after the comment update and before outTimeEx is set, so the row is still
                // open and can be found.
                DateTime inTime = GetInTimeAndNotOut(sMemberToFind);

                // DateTime subtraction ignores Kind, so this is the difference of the two clock
                // values; for example a start of 08:00 and an end of 12:15 gives 15300.
                long sec = (long)(dtOutToSet - inTime).TotalSeconds;

                // Ende Out Markierung auf Differenz
                s = "UPDATE planer SET diff = '" + sec + "' WHERE name = @name AND outTimeEx = ''";
                DoSqliteCommand(m_DBFile, s, Param("@name", sMemberToFind));

                // Ende Out Markierung setzen
                s = "UPDATE planer SET outTimeEx = '" + dtOutToSet.ToString("u") + "' WHERE name = @name AND outTimeEx = ''";
                DoSqliteCommand(m_DBFile, s, Param("@name", sMemberToFind));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Replaces start and end of the booking with id nID. diff keeps its old value. The quoted
        /// id still matches the integer column because SQLite applies the column's integer affinity
        /// to the text.
        /// </summary>
        public void ModifyOutdate(int nID, DateTime dtNewInTime, DateTime dtNewOutTime)
        {
            try
            {
                string s = "UPDATE planer SET outTimeEx = '" + dtNewOutTime.ToString("u") + "',  inTimeEx = '"  + dtNewInTime.ToString("u") + "' WHERE id = '" + nID + "'";

                DoSqliteCommand(this.m_DBFile, s);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Moves the booking nID to new times and reassigns it according to toDisplay: Mode_1
        /// writes sMember into raum, Mode_2 into behandler, and Mode_3 writes the parts of sMember
        /// into name, vorname and anrede.
        /// </summary>
        public void ModifyOutdate(int nID, string sMember, DateTime dtNewInTime, DateTime dtNewOutTime, ToDisplay toDisplay)
        {
            // sMember is expected as "name, vorname, anrede"; for example "X, Y, Z" gives name X,
            // vorname Y and anrede Z after trimming. With fewer than three parts all three stay
            // empty, and parts beyond the third are ignored.
            string[] sFullName = sMember.Split(new[] { ',' });
            string sAnrede = string.Empty;
            string sVorname = string.Empty;
            string sName = string.Empty;
            string s = string.Empty;

            if (sFullName.Count() > 2)
            {
                sAnrede = sFullName[2].Trim();
                sVorname = sFullName[1].Trim();
                sName = sFullName[0].Trim();
            }

            if (toDisplay == ToDisplay.Mode_1)
                s = "UPDATE planer SET outTimeEx = '" + dtNewOutTime.ToString("u") + "',  raum = @member,  inTimeEx = '"
                     + dtNewInTime.ToString("u") + "' WHERE id = '" + nID + "'";
            else if (toDisplay == ToDisplay.Mode_2)
            {
                s = "UPDATE planer SET outTimeEx = '" + dtNewOutTime.ToString("u") + "',  behandler = @member,  inTimeEx = '"
                    + dtNewInTime.ToString("u") + "' WHERE id = '" + nID + "'";
            }

            if (toDisplay == ToDisplay.Mode_3)
            {
                s = "UPDATE planer SET outTimeEx = '" + dtNewOutTime.ToString("u") + "',  name = @name,  vorname = @vorname,  anrede = @anrede,  inTimeEx = '"
                     + dtNewInTime.ToString("u") + "' WHERE id = '" + nID + "'";
            }

            try
            {
                // All four parameters are always passed; each statement above refers only to the
                // ones it needs.
                DoSqliteCommand(
                    this.m_DBFile,
                    s,
                    Param("@member", sMember),
                    Param("@name", sName),
                    Param("@vorname", sVorname),
                    Param("@anrede", sAnrede));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Stores a new color for every member matching name, vorname and anrede. The color is
        /// saved as the int from Util's conversions, and GetColorFromMember turns it back with
        /// Util.ConvertIntToColor.
        /// </summary>
        public void ModifyMemberColor(string sName, string sVorname, string sAnrede, System.Windows.Media.Color colorNew)
        {
            try
            {
                int nColor = Util.ConvertColorToInt(Util.ConvertMediaToSystemColor(colorNew));

                string sD = "UPDATE membernames SET color = '" + nColor + "' WHERE name = @name AND vorname = @vorname AND anrede = @anrede";

                DoSqliteCommand(this.m_DBFile, sD, Param("@name", sName), Param("@vorname", sVorname), Param("@anrede", sAnrede));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Replaces the comment of booking nID. It returns true after the update; a failure leaves
        /// as an exception, so false is never returned.
        /// </summary>
        public bool ModifyComment(int nID, string sComment)
        {
            try
            {
                string s = "UPDATE planer SET  comment = @comment WHERE id = '" + nID + "'";
                DoSqliteCommand(this.m_DBFile, s, Param("@comment", sComment));
            }
            catch (Exception e)
            {
                throw e;
            }

            return true;
        }

        /// <summary>
        /// MinValue together with MaxValue selects every row; any other pair filters inTimeEx with
        /// BETWEEN, inclusive at both ends. Rows come ordered by start, and open bookings are
        /// returned with dtOut = MinValue. A failure is passed on to the caller.
        /// </summary>
        public ArrayList GetData(DateTime dtStart, DateTime dtEnd)
        {
            ArrayList al = new ArrayList();

            try
            {
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    string sSelect;
                    if (dtStart == DateTime.MinValue && dtEnd == DateTime.MaxValue)
                    {
                        sSelect = "SELECT inTimeEx,outTimeEx,comment,id FROM planer ORDER BY 1;";
                    }
                    else
                    {
                        // BETWEEN compares the stored text with "u" text; since both have the same
                        // fixed-width, most-significant-first layout, text order equals time
                        // order. A booking starting exactly at dtEnd is included.
                        sSelect = "SELECT inTimeEx,outTimeEx,comment,id FROM planer WHERE inTimeEx BETWEEN '" + dtStart.ToString("u") + "' AND '"
                                  + dtEnd.ToString("u") + "' ORDER BY 1";
                    }

                    SQLiteCommand cmd = new SQLiteCommand(sSelect);
                    cmd.Connection = cnn;

                    cnn.Open();
                    // Rows come ordered by column 1, inTimeEx, which in text form is also ordering
                    // by time.
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime dtIn = Convert.ToDateTime(reader.GetString(0));
                            // Convert.ToDateTime reads the trailing Z as UTC and returns local
                            // time; ToUniversalTime turns this back into the clock value that was
                            // written.
                            dtIn = dtIn.ToUniversalTime();

                            string sOutTime = reader.GetString(1);

                            DateTime dtOut;
                            if (sOutTime == string.Empty)
                            {
                                dtOut = DateTime.MinValue;
                            }
                            else
                            {
                                dtOut = Convert.ToDateTime(sOutTime);
                                dtOut = dtOut.ToUniversalTime();
                            }

                            string sComment = reader.GetString(2);
                            // id is read as Int32, so ids beyond the Int32 range cannot be
                            // returned here.
                            int nID = reader.GetInt32(3);

                            ProjectData pd = new ProjectData();
                            pd.Set(dtIn, dtOut, sComment, nID);
                            al.Add(pd);
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return al;
        }

        /// <summary>
        /// Inserts a member with only name and password; every other column of that row stays NULL,
        /// as the table defines no defaults.
        /// </summary>
        public void AddMember(string sName, string sPassword)
        {
            string s = "insert into membernames (name, password) values (@name,@password);";
            DoSqliteCommand(m_DBFile, s, Param("@name", sName), Param("@password", sPassword));
        }

        /// <summary>
        /// The three dates are inserted using the default DateTime.ToString of the current culture,
        /// not the "u" pattern used for planer. A failure is passed on to the caller.
        /// </summary>
        public void AddMember(
            string anrede,
            string personalnr,
            string vorname,
            string name,
            string groupname,
            string street,
            string country,
            string zip,
            string city,
            string tel1,
            string tel2,
            string fax,
            string mobile,
            string email,
            string position,
            string stellvertreter1,
            string stellvertreter2,
            string password,
            int color,
            DateTime dtCompanyStart,
            DateTime dtCompanyEnd,
            DateTime dtBirthday,
            string sStatistic)
        {
            try
            {
                // color and the three dates are written into the text; the image, image_name,
                // report, break, picture and sum columns are not set.
                string s = "insert into membernames (anrede,personalnr,vorname,name,groupname,street,country,zip,city,tel1,"
                           + "tel2,fax,mobile,email,position,stellvertreter1,stellvertreter2,password,color,company_start,company_end,"
                           + "birthday,stat) values (@anrede,@personalnr,@vorname,@name,@groupname,@street,@country,@zip,@city,@tel1,@tel2,@fax,@mobile,@email,"
                           + "@position,@stellvertreter1,@stellvertreter2,@password,'" + color + "','" + dtCompanyStart
                           + "','" + dtCompanyEnd + "','" + dtBirthday + "',@stat);";

                DoSqliteCommand(
                    m_DBFile,
                    s,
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
                    Param("@stat", sStatistic));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Removes the booking with this id; an unknown id deletes nothing, and any error is
        /// swallowed.
        /// </summary>
        public void Delete(int id)
        {
            try
            {
                string s = "DELETE FROM planer WHERE id = '" + id + "'";
                DoSqliteCommand(m_DBFile, s);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds calendar entries for all bookings whose start lies between dtFrom and dtTo, both
        /// inclusive. An empty sGroupToMatch drops the group filter and the ordering; otherwise
        /// only rows whose fromgroup equals it are read, ordered by name descending. The color of
        /// each entry is chosen by behandlerKunde.
        /// </summary>
        public List<HolidaysAndEventsEx> HolidaysAndEventsGet(
            string sGroupToMatch,
            DateTime dtFrom,
            DateTime dtTo,
            bool bAddVorname,
            BehandlerKunde behandlerKunde)
        {
            List<HolidaysAndEventsEx> holidaysAndEvents = new List<HolidaysAndEventsEx>();

            try
            {
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    string s;
                    if (sGroupToMatch.Length == 0)
                        s = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE inTimeEx BETWEEN '" + dtFrom.ToString("u") + "' AND '" + dtTo.ToString("u")
                            + "'";

                    else
                        s = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE fromgroup = @group"
                            + " AND inTimeEx BETWEEN '" + dtFrom.ToString("u") + "' AND '" + dtTo.ToString("u") + "' ORDER BY name DESC";

                    SQLiteCommand cmd = new SQLiteCommand(s);
                    cmd.Connection = cnn;
                    // @group is added in both cases; the statement without the group filter simply
                    // does not refer to it.
                    cmd.Parameters.Add(Param("@group", sGroupToMatch));

                    cnn.Open();
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string sAnrede, sVorname, sName, an, vn, sDisplay, sComment, sWork, behandler, raum, todo;
                            DateTime dtIn, dtOut;
                            int nId = -1;
                            // Any failure while reading a row skips that row. This includes open
                            // bookings: their outTimeEx is '', and Convert.ToDateTime throws
                            // FormatException on an empty string, so an open booking never reaches
                            // the result here.
                            try
                            {
                                sAnrede = an = reader.GetString(0);
                                sVorname = vn = reader.GetString(1);
                                sName = sDisplay = reader.GetString(2);

                                dtIn = Convert.ToDateTime(reader.GetString(3)).ToUniversalTime();
                                dtOut = Convert.ToDateTime(reader.GetString(4)).ToUniversalTime();

                                sComment = reader.GetString(5);

                                sWork = reader.GetString(6);
                                nId = reader.GetInt32(7);
                                behandler = reader.GetString(8);
                                raum = reader.GetString(9);
                                todo = reader.GetString(10);
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            // KALENDAR
                            string sWhat = sWork;
                            HolidaysAndEventsEx.eWhat what = HolidaysAndEventsEx.eWhat.full;

                            // work2 holds a label, optionally followed by a comma and a code: M
                            // gives morning, A afternoon, E minute, and any other code or no code
                            // gives full. For example "X,A" gives label X and afternoon; only the
                            // first two parts are looked at.
                            if (sWork.Length != 0)
                            {
                                string[] sFullWork = sWhat.Split(new[] { ',' });
                                sWhat = sFullWork[0];

                                if (sFullWork.Count() > 1)
                                {
                                    if (sFullWork[1] == "M")
                                    {
                                        what = HolidaysAndEventsEx.eWhat.morning;
                                    }
                                    else if (sFullWork[1] == "A")
                                    {
                                        what = HolidaysAndEventsEx.eWhat.afternoon;
                                    }
                                    else if (sFullWork[1] == "E")
                                    {
                                        what = HolidaysAndEventsEx.eWhat.minute;
                                    }
                                }
                            }

                            // Display text becomes "name, vorname, anrede", the same shape used in
                            // the behandler and raum fields.
                            if (bAddVorname)
                            {
                                sDisplay = sDisplay + ", " + vn + ", " + an;
                            }

                            string sNameBehandler = string.Empty;

                            // Farbe suchen obs den member gibt
                            try
                            {
                                // behandler is expected as "name, vorname, anrede" without
                                // trimming here; GetColorFromMember trims. With fewer than three
                                // parts, an and vn keep the booking's own anrede and vorname while
                                // the name stays empty, so the lookup finds no member unless one
                                // has an empty name.
                                string[] sFullName = behandler.Split(new[] { ',' });

                                if (sFullName.Count() > 2)
                                {
                                    an = sFullName[2];
                                    vn = sFullName[1];
                                    sNameBehandler = sFullName[0];
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            // Behandler colors an entry by the member named in the behandler
                            // field, Kunde by the booking's own person; any other value keeps
                            // AliceBlue. Each lookup opens a second connection while this reader
                            // is still open.
                            Color colorEv = System.Windows.Media.Colors.AliceBlue;
                            if (behandlerKunde == BehandlerKunde.Behandler)
                            {
                                colorEv = this.GetColorFromMember(an, vn, sNameBehandler);
                            }
                            else if (behandlerKunde == BehandlerKunde.Kunde)
                            {
                                colorEv = this.GetColorFromMember(sAnrede, sVorname, sName);
                            }

                            holidaysAndEvents.Add(
                                new HolidaysAndEventsEx(
                                    sDisplay,
                                    dtIn,
                                    dtOut,
                                    sWhat,
                                    what,
                                    colorEv,
                                    sComment,
                                    nId,
                                    behandler,
                                    raum,
                                    todo));
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return holidaysAndEvents;
        }

        /// <summary>
        /// Compares only the first character of each Member text and returns 0 when w1's is smaller
        /// and 1 otherwise; it never returns a negative value. An empty Member text throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static int SortListDT(HolidaysAndEventsEx w1, HolidaysAndEventsEx w2)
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
        /// z.B. Behandler um Kalender darzustellen
        /// </summary>
        public HolidaysAndEventsEx HolidaysAndEventsGet(
            string sNameFrom,
            DateTime dt,
            ToDisplay toDisplay)
        {
            // Returns null at once for an empty name, without opening the file.
            if (sNameFrom.Length == 0)
            {
                return null;
            }

            string sAnrede = "";
            string sVorname = "";
            string sName = "";
            string[] sFullName = sNameFrom.Split(new[] { ',' });

            // Mode_3 needs exactly three parts; any other count leaves name, vorname and anrede
            // empty, and the query then looks for a person with all three empty.
            if (sFullName != null && sFullName.Count() == 3)
            {
                sName = sFullName[0].Trim();
                sVorname = sFullName[1].Trim();
                sAnrede = sFullName[2].Trim();
            }

            try
            {
                string s = string.Empty;
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    if (toDisplay == ToDisplay.Mode_1)
                    {
                        // Finds the booking covering the instant dt, inclusive at both ends: a
                        // stored 10:00–11:00 is found for dt 10:00 and for dt 11:00. An open
                        // booking has outTimeEx '', which no time text is less than or equal to,
                        // so it never matches.
                        s = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE raum = @member"
                            + " AND inTimeEx <= '" + dt.ToString("u") + "' AND outTimeEx >= '" + dt.ToString("u") + "'";
                    }
                    else if (toDisplay == ToDisplay.Mode_2)
                    {
                        s = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE behandler = @member"
                            + " AND inTimeEx <= '" + dt.ToString("u") + "' AND outTimeEx >= '" + dt.ToString("u") + "'";
                    }
                    // With a toDisplay other than the three modes, s stays empty and no usable
                    // query is built.
                    if (toDisplay == ToDisplay.Mode_3)
                    {
                        s = "SELECT anrede,vorname,name,inTimeEx,outTimeEx,comment,work2,id,behandler,raum,todo FROM planer WHERE name = @name AND vorname = @vorname"
                            + " AND anrede = @anrede AND inTimeEx <= '" + dt.ToString("u") + "' AND outTimeEx >= '" + dt.ToString("u") + "'";
                    }

                    SQLiteCommand cmd = new SQLiteCommand(s);
                    cmd.Connection = cnn;
                    // All four parameters are added; each of the statements above uses either
                    // @member or the three name parts.
                    cmd.Parameters.Add(Param("@member", sNameFrom));
                    cmd.Parameters.Add(Param("@name", sName));
                    cmd.Parameters.Add(Param("@vorname", sVorname));
                    cmd.Parameters.Add(Param("@anrede", sAnrede));

                    cnn.Open();
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string sAnredeDB, sVornameDB, sNameDB;
                            DateTime dtIn, dtOut;
                            dtOut = DateTime.MinValue;
                            int nId = -1;

                            try
                            {
                                // Combined below, they form "name, vorname, anrede", the same
                                // shape that sNameFrom is split by.
                                sAnredeDB = reader.GetString(0);
                                sVornameDB = reader.GetString(1);
                                sNameDB = reader.GetString(2);

                                dtIn = Convert.ToDateTime(reader.GetString(3));
                                dtIn = dtIn.ToUniversalTime();

                                dtOut = Convert.ToDateTime(reader.GetString(4));

                                dtOut = dtOut.ToUniversalTime();

                            }
                            catch (FormatException)
                            {
                                continue;
                            }

                            string sComment = reader.GetString(5);
                            string sWork = reader.GetString(6);
                            nId = reader.GetInt32(7);
                            string sBehandler = reader.GetString(8);
                            string sRaum = reader.GetString(9);
                            string todo = reader.GetString(10);

                            // KALENDAR
                            string sWhat = sWork;
                            HolidaysAndEventsEx.eWhat what = HolidaysAndEventsEx.eWhat.full;

                            if (sWork.Length != 0)
                            {
                                string[] sFullWork = sWhat.Split(new[] { ',' });
                                sWhat = sFullWork[0];

                                if (sFullWork.Count() > 1)
                                {
                                    if (sFullWork[1] == "M")
                                    {
                                        what = HolidaysAndEventsEx.eWhat.morning;
                                    }
                                    else if (sFullWork[1] == "A")
                                    {
                                        what = HolidaysAndEventsEx.eWhat.afternoon;
                                    }
                                    else if (sFullWork[1] == "E")
                                    {
                                        what = HolidaysAndEventsEx.eWhat.minute;
                                    }
                                }
                            }

                            // member,Vorname, Anrede
                            sNameDB = sNameDB + ", " + sVornameDB + ", " + sAnredeDB;

                            // Returns the first matching booking. Leaving the using block on
                            // return still disposes the connection, so the Close below is only
                            // reached when no row matched, in which case null is returned.
                            return new HolidaysAndEventsEx(
                                sNameDB,
                                dtIn,
                                dtOut,
                                sWhat,
                                what,
                                this.GetColorFromEvent(sWhat),
                                sComment,
                                nId,
                                sBehandler,
                                sRaum,
                                todo);
                        }
                    }
                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return null;
        }

        /// <summary>
        /// Looks up a member's color by name, vorname and anrede after trimming all three. No
        /// matching row gives the default Color value, a matching row with NULL color gives
        /// LightSeaGreen, and with several matches the last row read wins. A null argument throws
        /// at Trim before the file is opened.
        /// </summary>
        public System.Windows.Media.Color GetColorFromMember(string anrede, string vorname, string name)
        {
            System.Windows.Media.Color color = new System.Windows.Media.Color();

            name = name.Trim();
            vorname = vorname.Trim();
            anrede = anrede.Trim();

            try
            {
                string s = "SELECT color FROM membernames WHERE name = @name AND vorname = @vorname AND anrede = @anrede";
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    SQLiteCommand cmd = new SQLiteCommand(s);
                    cmd.Connection = cnn;
                    cmd.Parameters.Add(Param("@name", name));
                    cmd.Parameters.Add(Param("@vorname", vorname));
                    cmd.Parameters.Add(Param("@anrede", anrede));

                    cnn.Open();
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                color = Colors.LightSeaGreen;

                                if (!reader.IsDBNull(0))
                                {
                                    color = Util.ConvertIntToColor(reader.GetInt32(0));
                                }
                            }
                            catch (FormatException)
                            {
                            }
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return color;
        }

        /// <summary>
        /// Inserts a group with its admin password; returns false on any failure and true
        /// otherwise.
        /// </summary>
        public bool AddGroup(string groupname, string admin_password)
        {
            try
            {
                string s = "insert into groupnames (groupname,admin_password) values (@groupname,@admin_password);";
                DoSqliteCommand(m_DBFile, s, Param("@groupname", groupname), Param("@admin_password", admin_password));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the contact data, color and image columns of every member with this name,
        /// ordered by anrede; a failure gives null rather than an exception.
        /// </summary>
        public DataTable GetMemberData(string sMember)
        {
            DataTable dt = null;

            try
            {
                string s = "SELECT anrede, vorname, name, tel1, mobile, zip, city, street, email, color, image, image_name FROM membernames WHERE name = @name"
                           + " ORDER BY 1;";

                dt = this.DoPullData(m_DBFile, s, Param("@name", sMember));
            }
            catch (Exception)
            {
            }

            return dt;
        }

        /// <summary>
        /// Same as above but matched on all three name parts and without the image columns; a
        /// failure gives null.
        /// </summary>
        public DataTable GetMemberData(string sAnrede, string sVorname, string sMember)
        {
            DataTable dt = null;

            try
            {
                string s = "SELECT anrede, vorname, name, tel1, mobile, zip, city, street, email, color FROM membernames WHERE name = @name AND vorname = @vorname AND anrede = @anrede"
                           + " ORDER BY 1;";

                dt = this.DoPullData(m_DBFile, s, Param("@name", sMember), Param("@vorname", sVorname), Param("@anrede", sAnrede));
            }
            catch (Exception)
            {
            }

            return dt;
        }

        /// <summary>
        /// Lists members whose groupname contains sInGroup anywhere: LIKE with % on both sides, so
        /// "A" also matches "AB", an empty sInGroup matches every non-NULL groupname, and for ASCII
        /// letters SQLite's LIKE ignores case. Entries are either the name alone or "name, vorname,
        /// anrede"; duplicates and empty entries are dropped.
        /// </summary>
        public ArrayList GetMembersInGroup(string sInGroup, bool bAddNameAndVorname, bool bSortAsc)
        {
            ArrayList al = new ArrayList();

            try
            {
                string s;
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    if (bSortAsc)
                    {
                        s = "SELECT name, vorname, anrede FROM membernames WHERE groupname LIKE '%' || @group || '%' ORDER BY name ASC, vorname ASC;";
                    }
                    else
                    {
                        s = "SELECT name, vorname, anrede FROM membernames WHERE groupname LIKE '%' || @group || '%' ORDER BY name DESC, vorname ASC;";
                    }

                    SQLiteCommand cmd = new SQLiteCommand(s);
                    cmd.Connection = cnn;
                    cmd.Parameters.Add(Param("@group", sInGroup));

                    cnn.Open();
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                        while (reader.Read())
                        {
                            string sName = reader.GetString(0);
                            string sVorname = reader.GetString(1);
                            string sAnrede = reader.GetString(2);

                            string sEntry = sName;
                            if (bAddNameAndVorname)
                            {
                                sEntry = sName + ", " + sVorname + ", " + sAnrede;
                            }

                            // ArrayList.Contains compares the strings by value. Without
                            // bAddNameAndVorname, members who share a name collapse into one
                            // entry.
                            if (!al.Contains(sEntry) && sEntry.Length > 0)
                            {
                                al.Add(sEntry);
                            }
                        }
                    }
                    cnn.Close();
                }
            }
            catch (SQLiteException e)
            {
                throw e;
            }

            return al;
        }

        /// <summary>
        /// Lists the people found in bookings rather than in membernames, filtered by a substring
        /// match on fromgroup like GetMembersInGroup and ordered by name. Each result pairs a
        /// person with a behandler, so the same person appears once for every distinct behandler.
        /// </summary>
        public List<MemberData> GetMembersInPlaner(string sInGroup, bool bAddNameAndVorname)
        {
            List<MemberData> al = new List<MemberData>();

            try
            {
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    string s = "SELECT name, vorname, anrede, behandler FROM planer WHERE fromgroup LIKE '%' || @group || '%' ORDER BY 1;";

                    SQLiteCommand cmd = new SQLiteCommand(s);
                    cmd.Connection = cnn;
                    cmd.Parameters.Add(Param("@group", sInGroup));

                    cnn.Open();
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            MemberData md = new MemberData();

                            md.Name = reader.GetString(0);
                            md.Vorname = reader.GetString(1);
                            md.Anrede = reader.GetString(2);

                            md.Behandler = reader.GetString(3);

                            string sEntry = md.Name;
                            if (bAddNameAndVorname)
                            {
                                sEntry = md.Name + ", " + md.Vorname + ", " + md.Anrede;
                            }

                            // Duplicate removal depends on MemberData's Equals. sEntry only serves the
                            // emptiness test: with bAddNameAndVorname an empty name still gives ",
                            // , " (length 4), so the row is kept.
                            if (!al.Contains(md) && sEntry.Length > 0)
                            {
                                al.Add(md);
                            }
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return al;
        }

        /// <summary>
        /// Deletes every member row; failures reach the caller.
        /// </summary>
        public void ClearAllMemberData()
        {
            try
            {
                DoSqliteCommand(this.m_DBFile, "DELETE FROM membernames");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Deletes the members of one group. Unlike the LIKE in GetMembersInGroup, groupname must
        /// match exactly here.
        /// </summary>
        public void ClearAllMemberData(string sGroupname)
        {
            try
            {
                DoSqliteCommand(this.m_DBFile, "DELETE FROM membernames WHERE groupname = @groupname", Param("@groupname", sGroupname));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Inserts a member with contact fields and an image file name; the remaining columns stay
        /// NULL. Failures reach the caller.
        /// </summary>
        public void SaveMember(
            string anrede,
            string vorname,
            string name,
            string groupname,
            string tel1,
            string mobile,
            string Street,
            string City,
            string PLZ,
            string sImagename,
            string email = "")
        {
            try
            {
                string s = "INSERT INTO membernames (anrede,vorname,name,groupname,tel1,mobile,street,city,zip,image_name,email) values("
                           + "@anrede,@vorname,@name,@groupname,@tel1,@mobile,@street,@city,@zip,@image_name,@email);";

                DoSqliteCommand(
                    m_DBFile,
                    s,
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
                throw e;
            }
        }

        /// <summary>
        /// Reads a whole file into a byte array; a missing or unreadable file throws from the
        /// FileStream constructor.
        /// </summary>
        public static byte[] GetImage(string filePath)
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            byte[] bytes = br.ReadBytes((Int32)fs.Length);
            br.Close();
            fs.Close();
            return bytes;
        }

        protected void DoSqliteCommandEx(string sFile, string sDo, byte[] data)
        {
            using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
            {
                cnn.Open();
                SQLiteCommand command = new SQLiteCommand(sDo, cnn);
                command.Prepare();
                command.Parameters.Add("@img", DbType.Binary, data.Length);
                command.Parameters["@img"].Value = data;
                command.ExecuteNonQuery();
                cnn.Close();
            }
        }

        protected void DoSqliteCommandEx(string sFile, string sDo, byte[] data, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
            {
                cnn.Open();
                SQLiteCommand command = new SQLiteCommand(sDo, cnn);
                command.Prepare();
                command.Parameters.Add("@img", DbType.Binary, data.Length);
                command.Parameters["@img"].Value = data;
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
                cnn.Close();
            }
        }

        /// <summary>
        /// Loads the image file and stores its bytes in the image column of every member matching
        /// all three name parts. The file is read before the try, so file errors reach the caller
        /// directly; the method returns true or throws.
        /// </summary>
        public bool ModifyMemberImage(string anrede, string vorname, string name, string sImage)
        {
            byte[] imgIn = GetImage(sImage);

            try
            {
                string s = "UPDATE membernames SET image = @img WHERE name = @name AND vorname = @vorname AND anrede = @anrede";

                DoSqliteCommandEx(m_DBFile, s, imgIn, Param("@name", name), Param("@vorname", vorname), Param("@anrede", anrede));
            }
            catch (SQLiteException e)
            {
                throw e;
            }

            return true;
        }

        /// <summary>
        /// Stores only the image file name for every matching member; returns true or throws.
        /// </summary>
        public bool ModifyMemberImageName(string anrede, string vorname, string name, string sImage)
        {
            try
            {
                string s = "UPDATE membernames SET  image_name = @image_name WHERE name = @name AND vorname = @vorname AND anrede = @anrede";

                DoSqliteCommand(
                    m_DBFile,
                    s,
                    Param("@image_name", sImage),
                    Param("@name", name),
                    Param("@vorname", vorname),
                    Param("@anrede", anrede));
            }
            catch (SQLiteException e)
            {
                throw e;
            }

            return true;
        }

        // Hinweis, dass die Farbe vielleicht im member gespeichert werden soll
        private System.Windows.Media.Color GetColorFromEvent(string sEvent)
        {
            // Always returns Orange, whatever sEvent holds.
            return Colors.Orange;
        }

        /// <summary>
        /// Deletes every room; failures reach the caller.
        /// </summary>
        public void ClearAllRoomData()
        {
            try
            {
                DoSqliteCommand(m_DBFile, "DELETE FROM room");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Inserts a room; returns false on any failure and true otherwise.
        /// </summary>
        public bool RoomAdd(string name, string city, string street)
        {
            try
            {
                string s = "insert into room (name,city,street) values (@name,@city,@street);";
                DoSqliteCommand(m_DBFile, s, Param("@name", name), Param("@city", city), Param("@street", street));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns all room columns (name, city, street) as a table; a failure gives null.
        /// </summary>
        public DataTable GetRooms()
        {
            DataTable dt = null;

            try
            {
                string s = "SELECT * FROM room;";
                dt = DoPullDataRooms(m_DBFile, s);
            }
            catch (Exception)
            {
            }

            return dt;
        }

        /// <summary>
        /// Same as DoPullData: runs the query on a fresh connection and fills a new DataTable.
        /// </summary>
        public DataTable DoPullDataRooms(string sFile, string sDo)
        {
            DataTable retDS = new DataTable();

            using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
            {
                cnn.Open();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(new SQLiteCommand(sDo, cnn)))
                {
                    adapter.Fill(retDS);
                }
                cnn.Close();
            }

            return retDS;
        }

        /// <summary>
        /// Returns the room names in the order SQLite returns them; failures reach the caller.
        /// </summary>
        public ArrayList GetRoomsAsList()
        {
            ArrayList al = new ArrayList();

            try
            {
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    string s = "SELECT name FROM room;";

                    SQLiteCommand cmd = new SQLiteCommand(s);
                    cmd.Connection = cnn;

                    cnn.Open();
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            al.Add(reader.GetString(0));
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return al;
        }

        public ArrayList GetToDos()
        {
            ArrayList al = new ArrayList();

            try
            {
                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    string s = "SELECT * FROM todos;";

                    SQLiteCommand cmd = new SQLiteCommand(s);
                    cmd.Connection = cnn;

                    cnn.Open();
                    cmd.ExecuteNonQuery();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            al.Add(reader.GetString(0));
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return al;
        }

        /// <summary>
        /// Deletes every to-do text; failures reach the caller.
        /// </summary>
        public void ClearAlToDos()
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
        /// Inserts one to-do text; any failure is swallowed.
        /// </summary>
        public void AddToDos(string sToDo)
        {
            try
            {
                string s = "insert into todos (what) values (@what);";
                DoSqliteCommand(m_DBFile, s, Param("@what", sToDo));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports whether the wanted range overlaps another booking of the same person: the wanted
        /// start lies before its end and the wanted end after its start. The row with this id is
        /// excluded so that a booking being moved does not collide with itself. The comparisons
        /// are strict, so touching ranges do not count: with a stored 10:00–11:00, a wanted
        /// 10:30–12:00 or 09:00–12:00 is found and a wanted 11:00–12:00 is not. An open booking
        /// has outTimeEx '' and never matches, because no time text is less than the empty string.
        /// dtFoundStart and dtFoundEnd are only written when true is returned.
        /// </summary>
        public bool HasDoubleEntriesAndNotItself(string anrede, string vorname, string name, DateTime dtInWant, DateTime dtOutWant, ref DateTime dtFoundStart, ref DateTime dtFoundEnd, int id)
        {
            try
            {
                // The id is quoted text, which SQLite compares against the integer column by its
                // affinity. An id that no row has excludes nothing, so every booking of the person
                // is checked.
                string sExec = "SELECT * FROM planer WHERE name = @name AND vorname = @vorname AND anrede = @anrede AND (id <> '" + id + "') AND ('" + dtInWant.ToString("u")
                               + "' < outTimeEx AND '" + dtOutWant.ToString("u") + "' > inTimeEx)";

                using (SQLiteConnection cnn = new SQLiteConnection(m_sConnentionString))
                {
                    cnn.Open();
                    using SQLiteCommand cmd = new SQLiteCommand(sExec, cnn);
                    cmd.Parameters.Add(Param("@name", name));
                    cmd.Parameters.Add(Param("@vorname", vorname));
                    cmd.Parameters.Add(Param("@anrede", anrede));
                    cmd.ExecuteNonQuery();
                    using SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    while (reader.Read())
                    {
                        // SELECT * returns the columns in the order Fill created them, so
                        // positions 5 and 6 are inTimeEx and outTimeEx; a change in that column
                        // order would read other columns here.
                        dtFoundStart = Convert.ToDateTime(reader.GetString(5)).ToUniversalTime();
                        dtFoundEnd = Convert.ToDateTime(reader.GetString(6)).ToUniversalTime();
                        // Stops at the first overlap found; further overlapping bookings are not
                        // reported.
                        return true;
                    }

                    cnn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return false;
        }
    }

    /// <summary>
    /// A person listed in the planner, as GetMembersInPlaner reads it. A record compares by value,
    /// which its duplicate check relies on.
    /// </summary>
    public record MemberData
    {
        public string Name { get; set; }
        public string Vorname { get; set; }
        public string Anrede { get; set; }
        public string Behandler { get; set; }
    }
}
