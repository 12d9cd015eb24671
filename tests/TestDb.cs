using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Raumplaner2;

/// <summary>
/// A new SQLite database in a temporary file, created as MainWindow creates it.
/// </summary>
static class TestDb
{
    public static string NewFile()
    {
        return Path.Combine(Path.GetTempPath(), "planner-test-" + Guid.NewGuid().ToString("N") + ".db3");
    }

    public static DB_Connect NewDb(out string sFile)
    {
        sFile = NewFile();
        DB_Connect db = new DB_SQLite();
        db.Fill(sFile, "");
        return db;
    }

    // Writes the file directly, for rows the storage would not write itself.
    public static void Exec(string sFile, string sql)
    {
        using (SQLiteConnection con = new SQLiteConnection("Data Source=" + sFile + ";Version=3;"))
        using (SQLiteCommand cmd = new SQLiteCommand(sql, con))
        {
            con.Open();
            cmd.ExecuteNonQuery();
        }
    }

    // Reads the file directly, for what the storage offers no read of its own. Times are stored
    // as "u" text of the clock time; DateTimeKind=Utc reads them back as written, not moved to
    // the local zone.
    public static DataTable Query(string sFile, string sql)
    {
        DataTable dt = new DataTable();
        using (SQLiteConnection con = new SQLiteConnection("Data Source=" + sFile + ";Version=3;DateTimeKind=Utc;"))
        using (SQLiteDataAdapter da = new SQLiteDataAdapter(sql, con))
        {
            da.Fill(dt);
        }
        return dt;
    }
}
