/*
 * Runs DB_MySql's reads against a live MariaDB server whose connection values come from
 * PLANNER_MYSQL_* environment variables, failing at construction if any of them is unset. xUnit
 * builds a new instance for each test, so the constructor's drop and Fill give every test empty
 * tables. Rows are inserted with the class's own parameterised SQL through Exec, and the
 * assertions compare what DB_MySql returns. The bookings are written in the form DB_MySql stores
 * them, so the tests cover its date reading, listing order, overlap search and handling of open
 * and malformed bookings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using Raumplaner2;
using Xunit;

// DB_MySql against the MariaDB server that tests/run-tests.sh starts. The tables are
// dropped and created again (Fill) before each test. Writes of DB_MySql go through
// DoMySqlCommand, which names MessageBox: the tests write with their own SQL.
public class MySqlTests
{
    /// <summary>
    /// Field initialisers run before the constructor body, so these values are set when Init uses
    /// them.
    /// </summary>
    private readonly string server = Env("PLANNER_MYSQL_SERVER"), database = Env("PLANNER_MYSQL_DB"),
        user = Env("PLANNER_MYSQL_USER"), password = Env("PLANNER_MYSQL_PASSWORD");
    private readonly DB_Connect db = new DB_MySql();

    public MySqlTests()
    {
        db.Init(server, database, user, password);
        Exec("DROP TABLE IF EXISTS todos, room, planer, membernames, groupnames");
        db.Fill("", "");
    }

    private static string Env(string name) => Environment.GetEnvironmentVariable(name)
        ?? throw new InvalidOperationException(name + " is not set: run the tests with tests/run-tests.sh, which starts MariaDB and sets PLANNER_MYSQL_*.");

    private MySqlConnection Open()
    {
        var b = new MySqlConnectionStringBuilder { Server = server, Database = database, UserID = user, Password = password };
        var con = new MySqlConnection(b.ToString());
        con.Open();
        return con;
    }

    private void Exec(string sql, params object[] values)
    {
        using MySqlConnection con = Open();
        using var cmd = new MySqlCommand(sql, con);
        for (int i = 0; i < values.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    // A booking as DB_MySql.Add stores it: times as DateTime.ToString("u").
    private void Book(string name, DateTime from, DateTime to, string comment) =>
        Exec("INSERT INTO planer (anrede,vorname,name,fromgroup,inTimeEx,outTimeEx,diff,comment,behandler,raum,todo) " +
             "VALUES ('Herr','Max',@p0,'1',@p1,@p2,@p3,@p4,'Schmidt, Anna, Frau','Raum 1','Massage')",
             name, from.ToString("u"), to.ToString("u"), (long)(to - from).TotalSeconds, comment);

    /// <summary>
    /// Only salutation, names, group and first phone vary; the other columns get fixed values.
    /// </summary>
    private void Member(string anrede, string vorname, string name, string group, string tel) =>
        Exec("INSERT INTO membernames (anrede,vorname,name,groupname,tel1,mobile,street,city,zip,image_name) " +
             "VALUES (@p0,@p1,@p2,@p3,@p4,'0170','Hauptstr. 1','Stuttgart','70173','')", anrede, vorname, name, group, tel);

    [Fact]
    public void IsConnectedOnlyWithTheRightPassword()
    {
        Assert.True(db.IsConnected());
        DB_Connect wrong = new DB_MySql();
        wrong.Init(server, database, user, password + "x");
        // A wrong password must make IsConnected return false rather than throw.
        Assert.False(wrong.IsConnected());
    }

    [Fact]
    public void FillCreatesTheTablesAndKeepsThemOnTheNextStart()
    {
        db.Fill("", password);   // MainWindow calls Fill on every start
        using MySqlConnection con = Open();
        var tables = new List<string>();
        using (var reader = new MySqlCommand("SHOW TABLES", con).ExecuteReader())
            while (reader.Read())
                tables.Add(reader.GetString(0));
        // The list is sorted before comparing, so the order SHOW TABLES returns does not matter,
        // but an extra or missing table fails the test.
        Assert.Equal(new[] { "groupnames", "membernames", "planer", "room", "todos" }, tables.OrderBy(t => t));
    }

    [Fact]
    public void MembersAreReadBack()
    {
        Member("Herr", "Max", "Zorn", "1", "0711 1");
        Member("Frau", "Eva", "Alt", "1", "0711 2");
        Member("Frau", "Anna", "Schmidt", "0", "0711 3");

        // With group "1", (true, true) lists "surname, first name, salutation" ascending, while
        // (false, false) lists surnames only, descending; the group "0" member appears in neither.
        Assert.Equal(new object[] { "Alt, Eva, Frau", "Zorn, Max, Herr" }, db.GetMembersInGroup("1", true, true).ToArray());
        Assert.Equal(new object[] { "Zorn", "Alt" }, db.GetMembersInGroup("1", false, false).ToArray());

        DataTable byName = db.GetMemberData("Zorn");
        Assert.Equal("0711 1", ((DataRow)Assert.Single(byName.Rows))["tel1"]);
        DataTable byFullName = db.GetMemberData("Frau", "Anna", "Schmidt");
        Assert.Equal("Stuttgart", ((DataRow)Assert.Single(byFullName.Rows))["city"]);
    }

    [Fact]
    public void RoomsAndToDosAreReadBack()
    {
        // The name Büro checks that a non-ASCII value survives the round trip; both lists are
        // expected in insertion order.
        Exec("INSERT INTO room (name,city,street) VALUES (@p0,'Stuttgart','Hauptstr. 1'), (@p1,'Stuttgart','')", "Raum 1", "Büro");
        Exec("INSERT INTO todos (what) VALUES (@p0), (@p1)", "Massage", "Fango");

        Assert.Equal(new object[] { "Raum 1", "Büro" }, db.GetRoomsAsList().ToArray());
        Assert.Equal(new object[] { "Massage", "Fango" }, db.GetToDos().ToArray());
    }

    [Fact]
    public void BookingsAreReadBackAndOverlapsFound()
    {
        DateTime nine = new DateTime(2026, 12, 13, 9, 0, 0);
        Book("Zorn", nine, nine.AddHours(1), "erster");
        Book("Zorn", nine.AddDays(1), nine.AddDays(1).AddHours(1), "zweiter");

        // The window runs from midnight to 23:59:59 of the same day, so only the first booking
        // falls inside it, not the next day's.
        var day = db.GetData(nine.Date, nine.Date.AddDays(1).AddSeconds(-1)).Cast<DB_MySql.ProjectData>().ToList();
        DB_MySql.ProjectData first = Assert.Single(day);
        Assert.Equal((nine, nine.AddHours(1), "erster"), (first.dtIn, first.dtOut, first.Comment));
        Assert.Equal(2, db.GetData(DateTime.MinValue, DateTime.MaxValue).Count);

        DateTime foundStart = DateTime.MinValue, foundEnd = DateTime.MinValue;
        // 9:30 to 10:30 overlaps the 9:00 to 10:00 booking, and the bounds of the booking found
        // come back through the ref arguments; -1 excludes no stored booking here.
        Assert.True(db.HasDoubleEntriesAndNotItself("Herr", "Max", "Zorn", nine.AddMinutes(30), nine.AddMinutes(90), ref foundStart, ref foundEnd, -1));
        Assert.Equal((nine, nine.AddHours(1)), (foundStart, foundEnd));
        Assert.True(db.HasDoubleEntriesAndNotItself("Herr", "Max", "Zorn", nine, nine.AddHours(1), ref foundStart, ref foundEnd, -1));
        Assert.True(db.HasDoubleEntriesAndNotItself("Herr", "Max", "Zorn", nine.AddMinutes(-30), nine.AddHours(2), ref foundStart, ref foundEnd, -1));
        // Passing the booking's own id excludes it, so the same range no longer counts as a clash.
        Assert.False(db.HasDoubleEntriesAndNotItself("Herr", "Max", "Zorn", nine.AddMinutes(30), nine.AddMinutes(90), ref foundStart, ref foundEnd, first.id));
        // A range that starts exactly when the booking ends does not overlap it.
        Assert.False(db.HasDoubleEntriesAndNotItself("Herr", "Max", "Zorn", nine.AddHours(1), nine.AddHours(2), ref foundStart, ref foundEnd, -1));
    }

    [Fact]
    public void AllBookingsAreReadOrTheReadFails()
    {
        DateTime nine = new DateTime(2026, 12, 13, 9, 0, 0);
        Book("Zorn", nine, nine.AddHours(1), "erster");
        // An open booking as Add stores it (outTimeEx ''), with an id above 32767.
        Exec("INSERT INTO planer (id,name,fromgroup,inTimeEx,outTimeEx,comment) VALUES (40000,'Alt','1',@p0,'','offen')", nine.AddHours(2).ToString("u"));
        // The first booking gets id 1 because Fill made the table fresh; the second checks that an
        // id above the 16-bit range is read intact and that an empty end time reads as
        // DateTime.MinValue.
        var all = db.GetData(DateTime.MinValue, DateTime.MaxValue).Cast<DB_MySql.ProjectData>().Select(p => (p.id, p.dtIn, p.dtOut));
        Assert.Equal(new[] { (1, nine, nine.AddHours(1)), (40000, nine.AddHours(2), DateTime.MinValue) }, all);

        Exec("INSERT INTO planer (name,fromgroup,inTimeEx,outTimeEx,comment) VALUES ('Leer','1',NULL,NULL,'')");
        // A single row with NULL times makes the whole read throw, rather than that row being
        // skipped.
        Assert.ThrowsAny<Exception>(() => db.GetData(DateTime.MinValue, DateTime.MaxValue));
    }
}
