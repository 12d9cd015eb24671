/*
 * Tests password handling. SqliteLicence reads a licence back only with its password and leaves
 * the ref values alone when nothing is stored. DB_Connect and SqliteEx stay readable after
 * SetPassword, and the file then reopens only with the new password.
 */
using System;
using System.Data.SQLite;
using Raumplaner2;
using Xunit;

public class LicenceTests
{
    [Fact]
    public void AStoredLicenceIsReadBackOnlyWithItsPassword()
    {
        string sFile = TestDb.NewFile();
        SqliteLicence licence = new SqliteLicence();
        licence.Fill(sFile, "geheim");
        // A second SqliteLicence on the same file reads this version and model back.
        licence.SetLicence(3, new DateTime(2026, 12, 13), ProgramLicenceModel.Premium);

        SqliteLicence again = new SqliteLicence();
        again.Fill(sFile, "geheim");
        int nVersion = 0;
        ProgramLicenceModel model = ProgramLicenceModel.Free;
        again.GetInfo(ref nVersion, ref model);
        Assert.Equal(3, nVersion);
        Assert.Equal(ProgramLicenceModel.Premium, model);

        // Another password makes Fill throw while it creates the table.
        Assert.Throws<SQLiteException>(() => new SqliteLicence().Fill(sFile, "falsch"));
    }

    [Fact]
    public void ANewLicenceFileLeavesTheValuesAsTheyWere()
    {
        SqliteLicence licence = new SqliteLicence();
        licence.Fill(TestDb.NewFile(), "geheim");
        int nVersion = 0;
        ProgramLicenceModel model = ProgramLicenceModel.Free;

        licence.GetInfo(ref nVersion, ref model);

        Assert.Equal(0, nVersion);
        Assert.Equal(ProgramLicenceModel.Free, model);
    }

    [Fact]
    public void TheDatabaseOpensWithTheNewPasswordOnly()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        db.RoomAdd("Raum 1", "", "");

        // SetPassword re-keys the open file, and the same object keeps reading with the new key.
        db.SetPassword("neu");
        Assert.Equal("Raum 1", db.GetRoomsAsList()[0]);

        DB_Connect reopened = new DB_SQLite();
        // MainWindow reports a wrong password for any code but 1 ("table already exists").
        Assert.NotEqual(1, Assert.Throws<SQLiteException>(() => reopened.Fill(sFile, "")).ErrorCode);
        // The right password still throws code 1, yet leaves the object usable, as the next read
        // shows.
        Assert.Equal(1, Assert.Throws<SQLiteException>(() => reopened.Fill(sFile, "neu")).ErrorCode);
        Assert.Equal("Raum 1", reopened.GetRoomsAsList()[0]);

        // A re-key that fails, here while another connection holds the file, keeps the old password.
        using (SQLiteConnection con = new SQLiteConnection("Data Source=" + sFile + ";Version=3;Password=neu;"))
        {
            con.Open();
            // BEGIN EXCLUSIVE locks the file for this connection, so the re-key below fails.
            new SQLiteCommand("BEGIN EXCLUSIVE", con).ExecuteNonQuery();
            reopened.SetPassword("anders");
        }
        // After the failed re-key, GetPassword still returns the previous password.
        Assert.Equal("neu", reopened.GetPassword());

        SqliteEx ex = new SqliteEx();
        ex.Fill(TestDb.NewFile(), "");
        ex.RoomAdd("Raum 1", "", "");
        ex.SetPassword("neu");
        Assert.Equal("Raum 1", ex.GetRoomsAsList()[0]);
    }
}
