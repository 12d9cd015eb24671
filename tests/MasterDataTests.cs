/*
 * Exercises the SQLite storage's master data, each test on a fresh temporary database file from
 * TestDb.NewDb: members saved, listed and cleared by group, and rooms and tasks replaced after
 * their clear calls. Each test reads back only through the same DB_Connect instance, so it checks
 * what the storage's own reads return.
 */
using System.Collections;
using System.Data;
using Raumplaner2;
using Xunit;

public class MasterDataTests
{
    [Fact]
    public void MembersAreSavedListedPerGroupAndClearedPerGroup()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        db.SaveMember("Herr", "Otto", "Berg", "0", "0301", "0170", "Weg 1", "Berlin", "10115", "", "otto@example.org");
        db.SaveMember("Frau", "Eva", "Weiss", "0", "", "", "", "", "", "");
        db.SaveMember("Frau", "Anna", "Lang", "1", "", "", "", "", "", "");
        db.SaveMember("Herr", "Paul", "Lang", "2", "", "", "", "", "", "");

        // The two flags change the result as the expected lists show: (false, true) gives surnames
        // only in ascending order, and (true, false) gives "surname, first name, salutation" in
        // descending order, so Weiss comes before Berg.
        Assert.Equal(new ArrayList { "Berg", "Weiss" }, db.GetMembersInGroup("0", false, true));
        Assert.Equal(new ArrayList { "Weiss, Eva, Frau", "Berg, Otto, Herr" }, db.GetMembersInGroup("0", true, false));
        Assert.Equal(new ArrayList { "Lang, Anna, Frau" }, db.GetMembersInGroup("1", true, true));

        DataRow row = db.GetMemberData("Berg").Rows[0];
        // The stored column order differs from the SaveMember argument order: street, city and zip
        // come back as zip, city, street.
        Assert.Equal(new object[] { "Herr", "Otto", "Berg", "0301", "0170", "10115", "Berlin", "Weg 1", "otto@example.org" }, row.ItemArray[0..9]);
        // Anna and Paul share the surname Lang, so the three-part lookup must return only Anna's
        // row.
        Assert.Equal("Anna", ((DataRow)Assert.Single(db.GetMemberData("Frau", "Anna", "Lang").Rows))["vorname"]);

        Assert.True(db.ModifyMemberImageName("Herr", "Otto", "Berg", "otto.jpg"));
        Assert.Equal("otto.jpg", db.GetMemberData("Berg").Rows[0]["image_name"]);

        db.ClearAllMemberData("0");
        Assert.Empty(db.GetMembersInGroup("0", false, true));
        // Clearing group 0 must leave the group 1 member in place.
        Assert.Equal(new ArrayList { "Lang" }, db.GetMembersInGroup("1", false, true));
    }

    [Fact]
    public void RoomsAreReplacedByTheRowsAdded()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        Assert.True(db.RoomAdd("Alt", "", ""));

        db.ClearAllRoomData();
        Assert.True(db.RoomAdd("Raum 1", "Berlin", "Weg 1"));
        Assert.True(db.RoomAdd("Raum 2", "Potsdam", "Platz 2"));

        DataTable dt = db.GetRooms();
        Assert.Equal(2, dt.Rows.Count);
        Assert.Equal(new object[] { "Raum 2", "Potsdam", "Platz 2" }, dt.Rows[1].ItemArray);
        Assert.Equal(new ArrayList { "Raum 1", "Raum 2" }, db.GetRoomsAsList());
    }

    [Fact]
    public void TasksAreReplacedByTheTasksAdded()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        db.AddToDos("Alt");

        db.ClearAlToDos();
        db.AddToDos("Massage");
        db.AddToDos("Gymnastik");

        Assert.Equal(new ArrayList { "Massage", "Gymnastik" }, db.GetToDos());
    }
}
