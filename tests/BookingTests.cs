/*
 * xUnit tests that run DB_Connect against fresh SQLite files from TestDb. They cover creation,
 * read-back, the overlap check used by the booking dialog, changes, deletion and closing of an
 * open booking. One test runs these paths through SqliteEx, and one checks the Monday lookup of
 * CalendarOwn. AddBooking and IdOf share the fixed test day, and IdOf finds an id by its unique
 * comment, returning -1 when none matches.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using Raumplaner2;
using Xunit;
using ProjectData = Raumplaner2.DB_MySql.ProjectData;

public class BookingTests
{
    /// <summary>
    /// Midnight of a Monday, as the last test confirms. Every booking time is built from it by
    /// adding hours.
    /// </summary>
    static readonly DateTime Day = new DateTime(2026, 12, 14);

    static void AddBooking(DB_Connect db, string sName, int iFromHour, int iToHour, string sComment)
    {
        // Only surname, hours and comment vary between bookings. The comment serves as the key for
        // IdOf.
        db.Add("Frau", "Anna", sName, "1", Day.AddHours(iFromHour), Day.AddHours(iToHour), 0, sComment, "", "", "", 0, false,
            "Berg, Otto, Herr", "Raum 1", "Massage");
    }

    static int IdOf(DB_Connect db, string sComment)
    {
        foreach (ProjectData pd in db.GetData(Day, Day.AddDays(1)))
            if (pd.Comment == sComment)
                return pd.id;
        return -1;
    }

    [Fact]
    public void FillCreatesTheDatabaseAndRefusesAnExistingOne()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        Assert.Equal(0, TestDb.Query(sFile, "SELECT * FROM planer").Rows.Count);

        // Fill on an existing file throws SQLite error code 1 instead of reusing the file.
        SQLiteException ex = Assert.Throws<SQLiteException>(() => new DB_SQLite().Fill(sFile, ""));
        Assert.Equal(1, ex.ErrorCode);
    }

    [Fact]
    public void AddedBookingsAreReadBackForTheirDay()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        AddBooking(db, "Lang", 9, 10, "erster");
        AddBooking(db, "Lang", 11, 12, "zweiter");
        // This booking lies on the next day, outside the queried range, so it must not appear.
        db.Add("Frau", "Anna", "Lang", "1", Day.AddDays(1).AddHours(9), Day.AddDays(1).AddHours(10), 0, "morgen", "", "", "", 0, false, "", "", "");
        // The id is changed directly in the file, so the id read back can be compared with a known
        // value.
        TestDb.Exec(sFile, "UPDATE planer SET id = 40000 WHERE comment = 'zweiter'");

        // The range ends at 23:00 of the day, so only the two bookings of that day return, 9:00
        // first.
        ArrayList al = db.GetData(Day, Day.AddHours(23));

        Assert.Equal(2, al.Count);
        ProjectData first = (ProjectData)al[0];
        ProjectData second = (ProjectData)al[1];
        Assert.Equal(Day.AddHours(9), first.dtIn);
        Assert.Equal(Day.AddHours(10), first.dtOut);
        Assert.Equal("erster", first.Comment);
        Assert.Equal(Day.AddHours(11), second.dtIn);
        Assert.Equal("zweiter", second.Comment);
        Assert.Equal(40000, second.id);
    }

    [Fact]
    public void OverlapOfTheSamePatientIsFoundButNotTouchingOrItself()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        AddBooking(db, "Lang", 9, 11, "da");
        int nId = IdOf(db, "da");
        DateTime dtStart = DateTime.MinValue, dtEnd = DateTime.MinValue;

        // 10 to 12 overlaps 9 to 11, and the stored booking's own times come back through the ref
        // arguments.
        Assert.True(db.HasDoubleEntriesAndNotItself("Frau", "Anna", "Lang", Day.AddHours(10), Day.AddHours(12), ref dtStart, ref dtEnd, -1));
        Assert.Equal(Day.AddHours(9), dtStart);
        Assert.Equal(Day.AddHours(11), dtEnd);
        // A refused overlap leaves the file writable, as the booking dialog needs for its next try.
        Assert.True(db.ModifyComment(nId, "da"));
        // An identical span and an enclosing span count as overlaps too.
        Assert.True(db.HasDoubleEntriesAndNotItself("Frau", "Anna", "Lang", Day.AddHours(9), Day.AddHours(11), ref dtStart, ref dtEnd, -1));
        Assert.True(db.HasDoubleEntriesAndNotItself("Frau", "Anna", "Lang", Day.AddHours(8), Day.AddHours(12), ref dtStart, ref dtEnd, -1));

        // Touching at 11:00 is no overlap, and another surname never collides.
        Assert.False(db.HasDoubleEntriesAndNotItself("Frau", "Anna", "Lang", Day.AddHours(11), Day.AddHours(12), ref dtStart, ref dtEnd, -1));
        Assert.False(db.HasDoubleEntriesAndNotItself("Frau", "Anna", "Kurz", Day.AddHours(10), Day.AddHours(12), ref dtStart, ref dtEnd, -1));
        // Passing the stored booking's own id excludes it, as AddEvent does when a booking is
        // changed.
        Assert.False(db.HasDoubleEntriesAndNotItself("Frau", "Anna", "Lang", Day.AddHours(10), Day.AddHours(12), ref dtStart, ref dtEnd, nId));
    }

    [Fact]
    public void ModifyOutdateCommentAndDeleteAreReadBack()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        AddBooking(db, "Lang", 9, 10, "alt");
        int nId = IdOf(db, "alt");

        // Each mode writes the name into one place: Mode_1 the room, Mode_2 the therapist, Mode_3
        // the patient split into surname, first name and salutation. The times are written on
        // every call, so the last call's 15 to 16 remains.
        db.ModifyOutdate(nId, "Raum 2", Day.AddHours(13), Day.AddHours(14), DB_Connect.ToDisplay.Mode_1);
        db.ModifyOutdate(nId, "Weiss, Eva, Frau", Day.AddHours(13), Day.AddHours(14), DB_Connect.ToDisplay.Mode_2);
        db.ModifyOutdate(nId, "Kurz, Karl, Herr", Day.AddHours(15), Day.AddHours(16), DB_Connect.ToDisplay.Mode_3);
        Assert.True(db.ModifyComment(nId, "neu"));

        DataRow row = TestDb.Query(sFile, "SELECT inTimeEx, outTimeEx, raum, behandler, name, vorname, anrede, comment FROM planer").Rows[0];
        Assert.Equal(new object[] { Day.AddHours(15), Day.AddHours(16), "Raum 2", "Weiss, Eva, Frau", "Kurz", "Karl", "Herr", "neu" },
            row.ItemArray);

        // The overload without a mode changes only the times.
        db.ModifyOutdate(nId, Day.AddHours(17), Day.AddHours(18));
        ProjectData pd = (ProjectData)db.GetData(Day, Day.AddDays(1))[0];
        Assert.Equal(Day.AddHours(17), pd.dtIn);
        Assert.Equal(Day.AddHours(18), pd.dtOut);

        db.Delete(nId);
        Assert.Empty(db.GetData(Day, Day.AddDays(1)));
    }

    [Fact]
    public void AnOpenBookingIsFoundAndClosed()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        // An end of DateTime.MinValue stores a booking that is still open.
        db.Add("Frau", "Anna", "Lang", "1", Day.AddHours(8), DateTime.MinValue, 0, "", "", "", "", 0, false, "", "", "");

        // Returns the start of the surname's open booking, and DateTime.MinValue once none is
        // open.
        Assert.Equal(Day.AddHours(8), db.GetInTimeAndNotOut("Lang"));
        Assert.Equal(DateTime.MinValue, ((ProjectData)db.GetData(Day, Day.AddDays(1))[0]).dtOut);

        db.ModifyMemberOutdate("Lang", Day.AddHours(12).AddMinutes(30), "fertig");

        Assert.Equal(DateTime.MinValue, db.GetInTimeAndNotOut("Lang"));
        DataRow row = TestDb.Query(sFile, "SELECT outTimeEx, diff, comment FROM planer").Rows[0];
        // diff holds the length in seconds and is read back as a long: 8:00 to 12:30 is 4.5 hours,
        // so 16200.
        Assert.Equal(new object[] { Day.AddHours(12).AddMinutes(30), 16200L, "fertig" }, row.ItemArray);
    }

    [Fact]
    public void SqliteExFindsAnOverlapAndThenClosesAnOpenBooking()
    {
        string sFile = TestDb.NewFile();
        SqliteEx db = new SqliteEx();
        db.Fill(sFile, "");
        db.Add("Frau", "Anna", "Lang", "1", Day.AddHours(8), DateTime.MinValue, 0, "", "", "", "", 0, false, "", "", "");
        db.Add("Frau", "Anna", "Lang", "1", Day.AddHours(14), Day.AddHours(15), 0, "da", "", "", "", 0, false, "", "", "");
        DateTime dtStart = DateTime.MinValue, dtEnd = DateTime.MinValue;
        // The identical 14 to 15 span is found while the open booking from 8:00 is still unclosed.
        Assert.True(db.HasDoubleEntriesAndNotItself("Frau", "Anna", "Lang", Day.AddHours(14), Day.AddHours(15), ref dtStart, ref dtEnd, -1));

        db.ModifyMemberOutdate("Lang", Day.AddHours(12).AddMinutes(30), "fertig");

        // Ids 1 and 2 belong to the first and second Add on the new file, so id 1 is the booking
        // that was just closed.
        Assert.Equal(new object[] { 16200L, "fertig" }, TestDb.Query(sFile, "SELECT diff, comment FROM planer WHERE id = 1").Rows[0].ItemArray);
        TestDb.Exec(sFile, "UPDATE planer SET id = 40000 WHERE id = 2");
        // The 14 to 15 booking is second in the day's list and keeps its changed id.
        Assert.Equal(40000, ((ProjectData)db.GetData(Day, Day.AddDays(1))[1]).id);
    }

    [Fact]
    public void PrevMondayGivesTheMondayOnOrBefore()
    {
        CalendarOwn calendar = new CalendarOwn();
        // A Monday maps to its own midnight, and the following Sunday maps back six days to the
        // same Monday.
        Assert.Equal(new DateTime(2026, 12, 14), calendar.PrevMonday(new DateTime(2026, 12, 14, 15, 30, 0)));
        Assert.Equal(new DateTime(2026, 12, 14), calendar.PrevMonday(new DateTime(2026, 12, 20, 9, 0, 0)));
    }
}
