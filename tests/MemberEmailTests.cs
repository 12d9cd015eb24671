using Raumplaner2;
using Xunit;

public class MemberEmailTests
{
    [Fact]
    public void TheEmailOfASavedMemberIsReadBack()
    {
        string sFile;
        DB_Connect db = TestDb.NewDb(out sFile);
        db.SaveMember("Herr", "Otto", "Berg", "0", "", "", "", "", "", "otto.jpg", "otto@example.org");

        Assert.Equal("otto@example.org", db.GetMemberData("Berg").Rows[0]["email"]);
    }
}
