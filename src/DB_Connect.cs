/*
 * Declares the record of a single booking, a wrapper that adds the member's name, and the abstract
 * storage contract the rest of the program uses. HolidaysAndEventsEx copies its constructor
 * arguments into a fresh HolidaysAndEvents and exposes them through read-only accessor methods.
 * DB_Connect declares members, bookings, rooms, to-dos and password handling; a concrete subclass
 * supplies the storage, and IsMySql lets callers ask which kind they hold. Bookings come back from
 * the store as HolidaysAndEventsEx lists or single items, chosen by group, period and the
 * BehandlerKunde or ToDisplay switches.
 */
namespace Raumplaner2 {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;

	using System.Windows.Media;


    using Microsoft.Win32;

/// <summary>
/// A booking together with the name of the member it belongs to.
/// </summary>
public class HolidaysAndEventsEx
{
	// full day, morning, afternoon or a span of minutes: the flag M, A or E after the comma in work2
	public enum eWhat
	{
		full,
		morning,
		afternoon,
		minute
	}

	public string sName;
	public  HolidaysAndEvents holidaysAndEvents;

	/// <summary>
	/// Each instance builds its own record, so two wrappers never share one HolidaysAndEvents
	/// through this constructor.
	/// </summary>
	public HolidaysAndEventsEx(string sMember, DateTime dtFrom, DateTime dtTo, string sWork, eWhat what,
		System.Windows.Media.Color color, string sComment, int nId, string sBehandler, string sRaum, string sTodo)
	{
		sName = sMember;
		holidaysAndEvents = new HolidaysAndEvents();
		holidaysAndEvents.dtFrom = dtFrom;
		holidaysAndEvents.dtTo = dtTo;
		holidaysAndEvents.sWork = sWork;
		holidaysAndEvents.what = what;
		holidaysAndEvents.color = color;
		holidaysAndEvents.sComment = sComment;
		holidaysAndEvents.nId = nId;
		holidaysAndEvents.sBehandler = sBehandler;
		holidaysAndEvents.sRaum = sRaum;
		holidaysAndEvents.sTodo = sTodo;
	}

	/// <summary>
	/// The accessors read through to holidaysAndEvents, so a change made through the public field
	/// shows up in them.
	/// </summary>
	public string Member() { return sName; }
	public DateTime From() { return holidaysAndEvents.dtFrom; }
	public DateTime To() { return holidaysAndEvents.dtTo; }
	public string Comment() { return holidaysAndEvents.sComment; }
	public int id() { return holidaysAndEvents.nId; }
	public System.Windows.Media.Color color() { return holidaysAndEvents.color; }
	public string Behandler() { return holidaysAndEvents.sBehandler; }
	public string Raum() { return holidaysAndEvents.sRaum; }
	public string Todo() { return holidaysAndEvents.sTodo; }
}

/// <summary>
/// The record of one booking: start, end, work text and part of day, colour, comment, id (-1 for
/// a booking not yet stored), therapist, room and task.
/// </summary>
public class HolidaysAndEvents
{
	public DateTime dtFrom;
	public DateTime dtTo;
	public string sWork;
	public HolidaysAndEventsEx.eWhat what;
	public System.Windows.Media.Color color;
	public string sComment;
	public int nId;
	public string sBehandler;
	public string sRaum;
	public string sTodo;
}

/// <summary>
/// Which kind of person a members window or storage handles: therapists (group "0") or patients
/// (group "1").
/// </summary>
public enum PersonIs
{
	Behandler,
	Kunde
}
/// <summary>
/// Every operation is abstract, so the behaviour of each call, including on missing rows, is set by
/// the subclass.
/// </summary>
public abstract class DB_Connect 
{
	/// <summary>
	/// Selects therapists or patients when bookings are fetched by group in HolidaysAndEventsGet.
	/// </summary>
	public enum BehandlerKunde
	{
		Behandler,
		Kunde
	}

    /// <summary>
    /// Passed to ModifyOutdate and the single-booking HolidaysAndEventsGet to select a display
    /// mode.
    /// </summary>
    public enum ToDisplay
    {
        Mode_1,
        Mode_2,
        Mode_3
    }

    /// <summary>
    /// Takes a server, a database name, a user and a password.
    /// </summary>
    public abstract void Init(string sServer, string MySqlDB, string MySqlUser, string MySqlPassword);
    public abstract void Fill(string sNewDBFile, string sPassword);

    public abstract bool IsConnected();
    public abstract bool IsMySql();

    // neue person in die Db
    public abstract void AddMember(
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
        int iCompanyStart,
        int iCompanyEnd,
        DateTime dtBirthday,
        string sStatistic);

    /// <summary>
    /// A short overload that stores only a name and a password.
    /// </summary>
    public abstract void AddMember(
        string sName,
        string sPassword);

    // neuer Termin in die Db
    public abstract void Add(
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
        bool bTestForDataAndDelete = true
        );

    // get the data for a defined period of time
    public abstract ArrayList GetData(DateTime dtStart, DateTime dtEnd);

    public abstract DataTable GetMemberData(string sMember);
    /// <summary>
    /// The second overload matches on salutation, first name and name together instead of a single
    /// member string.
    /// </summary>
    public abstract DataTable GetMemberData(string sAnrede, string sVorname, string sMember);
    public abstract ArrayList GetMembersInGroup(string sInGroup, bool bAddNameAndVorname, bool bSortAsc);

    public abstract void ClearAllMemberData();
    /// <summary>
    /// The overload with a group name narrows the clearing to that group.
    /// </summary>
    public abstract void ClearAllMemberData(string sGroupname);
    /// <summary>
    /// The email parameter defaults to an empty string, so callers may leave it out.
    /// </summary>
    public abstract void SaveMember(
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
        string email = "");

    public abstract void ClearAllRoomData();
    /// <summary>
    /// Returns a bool, unlike the other add methods, so callers can see whether the room was added.
    /// </summary>
    public abstract bool RoomAdd(
        string name,
        string city,
        string street);
    public abstract DataTable GetRooms();
    public abstract DataTable DoPullDataRooms(string sFile, string sDo);

    public abstract ArrayList GetRoomsAsList();

    /// <summary>
    /// To-do texts come back as an ArrayList; AddToDos adds one text at a time.
    /// </summary>
    public abstract ArrayList GetToDos();
    public abstract void ClearAlToDos();
    public abstract void AddToDos(string sToDo);

    // vor dem rackspeichern testen ob der 
    // eintrag bereits vorhanden ist 
    // und ggf den zeitraum anpassen
    public abstract bool HasDoubleEntriesAndNotItself(
        string anrede,
        string vorname,
        string name,
        DateTime dtInWant,
        DateTime dtOutWant,
        ref DateTime dtFoundStart,
        ref DateTime dtFoundEnd,
        int id);

    /// <summary>
    /// Takes one member string rather than the three-part salutation, first name and name used
    /// elsewhere.
    /// </summary>
    public abstract DateTime GetInTimeAndNotOut(string sSelectedMember);

    public abstract void ModifyMemberOutdate(string sMemberToFind, DateTime dtOutToSet, string sComment);

    /// <summary>
    /// This overload takes an image file name; the next one takes the raw image bytes.
    /// </summary>
    public abstract bool ModifyMemberImageName(
        string anrede,
        string vorname,
        string name,
        string sImage);

    public abstract bool ModifyMemberImageName(
        string anrede,
        string vorname,
        string name,
        byte[] ImageData);
    /// <summary>
    /// Both overloads find the booking by its id; the second also takes a member and a ToDisplay
    /// mode.
    /// </summary>
    public abstract void ModifyOutdate(int nID, DateTime dtNewInTime, DateTime dtNewOutTime);
    public abstract void ModifyOutdate(int nID, string sMember, DateTime dtNewInTime, DateTime dtNewOutTime, ToDisplay toDisplay);

    public abstract void ModifyMemberColor(string sName, string sVorname, string sAnrede, System.Windows.Media.Color colorNew);

    public abstract bool ModifyComment(int nID, string sComment);

    public abstract void Delete(int id);

    /// <summary>
    /// Returns every booking of a group between two dates; bAddVorname decides whether first names
    /// are added to the names.
    /// </summary>
    abstract public List<HolidaysAndEventsEx> HolidaysAndEventsGet(
        string sGroupToMatch,
        DateTime dtFrom,
        DateTime dtTo,
        bool bAddVorname,
        BehandlerKunde behandlerKunde);

    /// <summary>
    /// Returns at most one booking, for one name at one point in time.
    /// </summary>
    public abstract HolidaysAndEventsEx HolidaysAndEventsGet(
        string sNameFrom,
        DateTime dt, ToDisplay toDisplay);



    public abstract System.Windows.Media.Color GetColorFromMember(

        string anrede,
        string vorname,
        string name);

    /// <summary>
    /// GetPassword and SetPassword read and write the stored password.
    /// </summary>
    public abstract string GetPassword();

    public abstract void SetPassword(string sPassword);

    public abstract string getFilePath();

    public abstract DateTime ConvertToUniversalTime(DateTime dt);
}
}
