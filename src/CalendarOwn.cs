/*
 * Builds a list of named dates for one year from a text file of rules, and provides the date
 * helpers those rules need. ReadPublicHollidayFile reads the file line by line and picks a rule by
 * the marker found in each line. It turns each rule into a date with a helper: the Easter
 * calculation, the nth or last weekday of a month, the nearest Sunday, or the first Advent Sunday
 * and the Wednesday 11 days before it. Each resulting date is appended as a CCalendarItem to
 * m_alPublicHolidays. That list is shared state: reading only appends and only ClearData empties
 * it, so clear it before reading another year or the years mix. Weekday numbers follow DayOfWeek,
 * from 0 for Sunday to 6 for Saturday.
 */
namespace Raumplaner2
{
    using System;
    using System.Collections;
    using System.IO;

    /// <summary>
    /// Summary description for CalendarOwn.
    /// </summary>
    public class CalendarOwn
    {

        /// <summary>
        /// Month lengths for a common year, indexed by month minus one; GetDaysinMonth adds the
        /// leap day to February.
        /// </summary>
        private int[] DaysinMonth = new int[]{31,28,31,30,31,30,31,31,30,31,30,31};
        private	int[] table1 = new int[]{-1, 0, 1, 2, 3, -3, -2};  //Sonntag
        private	int[] table2 = new int[]{-4, 2, 1, 0, -1, -2, -3}; //Montag

        /// <summary>
        /// Holds CCalendarItem objects in the order their lines appear in the file; it is public
        /// and grows with every successful read until ClearData is called.
        /// </summary>
        public ArrayList m_alPublicHolidays = new ArrayList();

        private enum WEEK_DAYS_NAME
        {
            SUNDAY=1,
            MONDAY=2,
            TUESDAY=3,
            WEDNESDAY=4,
            THURSDAY=5,
            FRIDAY=6,
            SATURDAY=7
        };

        /// <summary>
        /// Holds one named date together with a year of birth and an event kind. Only the public
        /// constructor can be reached from outside, and only the name and the date have public
        /// getters.
        /// </summary>
        public class CCalendarItem
        {
            //Name des Feierages 
            private string m_sDateName;

            //Datum des Feieruges
            private DateTime m_dtDate;

            //Feiertag, Geburtstag, Hochzeitstag, Freidag, usw
            private enum EVENT
            {
                BIRTHDAY = 0,
                PUBLIC_HOLLIDAY=1,
                PUBLIC_HOLLIDAY_HALF_DAY=2,
                OBSERVANCE=3,
                WEDDING_ANNIVERSARY=4,
                DEATH_ANNIVERSARY=5,
                REMINDER=6,
                BOOKMARK=7,
                SCHOOL_HOLLIDAY=8,
                HOLLIDAY=9,
                NOTHING=255
            };

            //Geburtsjahr von Jubiläum
            private int m_nYearOfBirth;
 
            private EVENT m_event;

            //Konstruktor
            private CCalendarItem(string sDateName,int nYear, int nMonth, int nDay, long lNoOfDays, EVENT eventEx, int nYearOfBirth)
            {
                //Feiertagsname
                m_sDateName = sDateName;

                //Jahr
                m_dtDate = new DateTime(nYear,nMonth,nDay,0,0,0);

                //Geburts-, Hochzeitstaag, Todestag
                m_nYearOfBirth = nYearOfBirth;

                //Ereignis welche im Kalendar ist (Feiertag, Geburtstag, Markierungstag, usw)
                m_event = eventEx;
            }

            //Konstruktor
            private CCalendarItem(string sDateName, DateTime dt, long lNoOfDays, EVENT eventEx, int nYearOfBirth)
            {
                m_sDateName = sDateName;
                m_dtDate = dt;
                m_nYearOfBirth = nYearOfBirth;
                m_event = eventEx;
            }

            //constructor
            public CCalendarItem(string sDateName, DateTime dt, long lNoOfDays, int nYearOfBirth)
            {
                m_sDateName = sDateName;
                m_dtDate = dt;
                m_nYearOfBirth = nYearOfBirth;
            }

            //Funktion, welcher den Namen des Feiertages zurückgibt
            public string GetDateName()
            {
                return m_sDateName;
            }

            public DateTime GetDateTime()
            {
                return m_dtDate;
            }

            private int GetYearOfBirth()
            {
                return m_nYearOfBirth;
            }

            private EVENT GetEvent()
            {
                return m_event;
            }

        }

        //Konstruktor
        public CalendarOwn()
        {
        }

        //Funktion, welcher Feiertagsliste leert
        public void ClearData()
        {
            //Array leeren
            m_alPublicHolidays.Clear();
        }

        //Anzahl der Tage im ein Monat
        public int GetDaysinMonth(int iYear, int nMonth)
        {
            // Valid only for months 1 to 12; any other month falls outside the array and throws,
            // e.g. month 2 of 2024 gives 28 + 1 = 29.
            int nDays = DaysinMonth[nMonth - 1];

            if (IsLeapYear(iYear) && nMonth == 2)
            {
                nDays++;
            }

            return nDays;
        }

        //ob es schaltjahr ist oder nicht
        public Boolean IsLeapYear(int iYear)
        {
            // Gregorian rule: divisible by 4 but not by 100, unless divisible by 400, so 2000 is a
            // leap year and 1900 is not.
            if (((iYear % 4 == 0) && (iYear % 100 != 0)) || (iYear % 400 == 0))
                return true;

            return false;
        }

        //Welche Woche in Jahr giltig ist
        public int WhichWeekIsIt(DateTime dt)
        {
            //Tag in Jahr
            int nDayOfYear = dt.DayOfYear;

            //Erster Tag in Jahr, welchem entspricht 01/01 
            DateTime dtFrom = new DateTime(dt.Year,1,1,0,0,0);

            //Wochen Tag von "dtFrom"
            int nWeekDay1stJan = (int)dtFrom.DayOfWeek;

            //Woche, Montag ist der erste Tag in Woche 
            return (((nWeekDay1stJan + 2) % 7 + (3+nDayOfYear)) / 7);
        }

        //aktuellen Oster-Datum
        DateTime EasterDate(int iYear)
        {
            int iMonth = 0;
            int iDay = 0;
 
            // Gauss-style Easter computation: iH is the day offset of the paschal full moon from
            // March 21 and iK the further days to the following Sunday. Trace for 2024: iA=20,
            // iB=10, iC=0, iD=1, iE=5, iF=6, iG=24, iH=4, iI=5, iK=5, and 4+5=9 gives March 31.
            int iA = iYear/100;
            int iB = iYear % 19;
            int iC = iYear % 4;
            int iD = iYear % 7;
            int iE = iA / 4;
            int iF = (8*iA + 13)/25;
            int iG = (15-iF + iA - iE)%30;
            int iH = (19*iB + iG) % 30;
            int iI = (4 + iA - iE)%7;
            int iK = (2*iC+4*iD+6*iH+iI)%7;

            // Sums from 10 to 19 produce a March day from 32 to 41 here; the overflow step below
            // moves that into April, matching the else branch (sum 10 gives April 1 either way).
            if ((iH+iK) <= 19)
            {
                iMonth = 3;
                iDay = 22 + iH + iK;
            }
            else if ((iH == 29) && (iK == 6))
            {
                // Two exception cases replace the computed April 26 with April 19, and April 25
                // with April 18 when iB is above 10, so Easter never falls after April 25.
                iMonth = 4;
                iDay = 19;
            }
            else if ((iH == 28) && (iK == 6) && (iB > 10))
            {
                iMonth = 4;
                iDay = 18;
            }
            else 
            {
                iMonth = 4;
                iDay = iH+iK-9;
            }

            // Rolls a March day beyond 31 into April, e.g. 22 + 12 = 34 becomes April 3.
            if (iDay > 31)
            {
                iDay -= 31;
                iMonth += 1;
            }

            return new DateTime(iYear, iMonth, iDay, 0, 0, 0);
        }

        //Erste Auftritt in Monat, welcher Anzahl von Tagen in Woche entspricht
        private int GetFirstOcurenceInMonth(int day, int iYear, int iMonth)
        {
            DateTime dtToBeTested;

            // Only days 1 to 7 are tested, since those seven consecutive days contain each weekday
            // exactly once.
            for (int i=1;i<=7;i++)
            {
                dtToBeTested = new DateTime(iYear,iMonth,i,0,0,0);

                if ((int)dtToBeTested.DayOfWeek == day)
                {
                    return i;
                }
            }

            // Reached only when day is outside 0 to 6; callers then add weeks to 0.
            return 0;
        }

        //n-ter Auftritt eines Wochentages im Monat
        private DateTime GetOcurenceInMonth(int day, int iYear, int iMonth, int iNo)
        {
            int nDay;
            // Adds whole weeks to the first match, e.g. the second Sunday (day 0, iNo 2) of May
            // 2024 is 5 + 7 = 12. A count that runs past the month's end makes the DateTime
            // constructor throw.
            nDay = GetFirstOcurenceInMonth(day, iYear, iMonth) + (iNo - 1) * 7;

            return new DateTime(iYear, iMonth, nDay, 0, 0, 0);
        }

        //Letzte Tag im Monat, welcher Anzahl von Tagen in Woche entspricht
        private DateTime GetLastOcurenceInMonth(int nDayOfWeek, int iYear, int iMonth)
        {
            // Scans backwards through the last seven days of the month, e.g. the last Monday of
            // May 2024 is found by going from Friday the 31st back to the 27th.
            int nDaysInMonth = GetDaysinMonth(iYear, iMonth);
            DateTime dtToBeTested = new DateTime(iYear, iMonth, nDaysInMonth, 0, 0, 0);

            for (int i = nDaysInMonth; i >= nDaysInMonth - 6; i--)
            {
                dtToBeTested = new DateTime(iYear, iMonth, i, 0, 0, 0);
                if ((int)dtToBeTested.DayOfWeek == nDayOfWeek)
                {
                    return dtToBeTested;
                }
            }

            // With a weekday outside 0 to 6, the date returned is the last one tested, the day six
            // days before the month's end.
            return dtToBeTested;
        }

        //Functioneier, welcher aktuellen Sonntag zurückgibt
        public DateTime GetNearestSunday(int iMonth, int iYear, int iDay)
        {
            TimeSpan ts;
            DateTime dt;
            ts = new TimeSpan(3,0,0,0);

            dt = new DateTime(iYear, iMonth, iDay, 0, 0, 0);
            // Starting three days before the date and moving forward at most a week, the first
            // Sunday found lies within three days either side. A Wednesday yields the Sunday
            // before it; a Thursday yields the Sunday after it. The start may fall in the previous
            // month.
            dt = dt.Subtract(ts);

            // Parameter order is month, year, day; the file reader passes its values in that
            // order.
            for (int i = 0; i <= 7; i++)
            {
                if ((int)dt.DayOfWeek == 0)
                {
                    return dt;
                }

                ts = new TimeSpan(1,0,0,0);
                dt =dt.Add(ts);
            }

            return new DateTime(iYear, iMonth, iDay, 0, 0, 0);
        }

        //Übergenbene Jahr mit 24.12 abziehen und sein Tag in Woche suchen
        private DateTime Advent1(int iYear)
        {
            TimeSpan ts;

            // Steps back from December 24 to the last Sunday on or before it, which is the fourth
            // Advent Sunday; December 24 counts when it is a Sunday itself.
            DateTime dt = new DateTime(iYear, 12, 24, 0, 0, 0);
            while ((int)dt.DayOfWeek !=0 ) 
            {
                //Tag abziehen
                ts = new TimeSpan(1,0,0,0);
                dt = dt.Subtract(ts);
            }
 
            // Three weeks earlier is the first Advent Sunday, e.g. for 2024: December 24 is a
            // Tuesday, giving December 22, minus 21 days gives December 1.
            ts = new TimeSpan(21,0,0,0);
            return dt.Subtract(ts);
        }

        //Aktueller Bußtag berechnen und zurückgeben
        private DateTime Busstag(int iYear)
        {
            DateTime dt = Advent1(iYear);
            // Eleven days before the first Advent Sunday is always a Wednesday, e.g. November 20
            // in 2024.
            TimeSpan ts = new TimeSpan(11,0,0,0);

            return dt.Subtract(ts);
        }

        //Ersentmöglichen Montag zurückgeben
        public DateTime PrevMonday(DateTime dt)
        {
            // Seven steps cover every weekday, so a Monday on or before dt is found inside the
            // loop; the match is rebuilt to drop the time of day.
            for(int i=0;i<7;i++)
            {
                if(dt.DayOfWeek ==  DayOfWeek.Monday)
                {
                    return new DateTime(dt.Year,dt.Month,dt.Day,0,0,0,0);
                }

                dt = dt - new TimeSpan(1,0,0,0,0);
            }
            return dt;
        }

        //Functioin, welcher aktuellen Tag in Woche zurückgibt
        private DateTime GetDateAfter(int day, DateTime date)
        {
            // Moves forward from date, counting date itself, to the first day whose DayOfWeek
            // number equals day; a number outside 0 to 6 yields date plus seven days.
            DateTime dt = date;
            for (int i = 0; i < 7; i++)
            {
                if ((int)dt.DayOfWeek == day) 
                {
                    return dt;
                }
                dt = dt + new TimeSpan(1, 0, 0, 0);
            }
            return dt;
        }


        private int ConvertStringToInt(string sToConvert)
        {
            int nToConvert = 0;
            // An empty string becomes 0, so an empty Easter offset means Easter Sunday itself.
            // Non-numeric text makes Convert.ToInt32 throw, which the file reader catches.
            if (sToConvert.Length > 0)
            {
                nToConvert = Convert.ToInt32(sToConvert);
            }

            return nToConvert;
        }

        //Ereignis hinzufügen
        private void AddToArray(string sEvent, DateTime date)
        {
            // Rules with an empty name before the colon add nothing.
            if (sEvent.Length == 0)
                return;

            // Items are created through the public constructor, so only the name and the date are
            // set here; the year of birth is 0.
            m_alPublicHolidays.Add(new CCalendarItem(sEvent, date, 0, 0));
        }

        //Datei lesen und Ereignis speichern
        public Boolean ReadPublicHollidayFile(int iYear)
        {
            //Datei, welcher Ereignis enthält
            string sFileName = @"";
  
            //String, welcher "NachsterSonntag" enthält
            string sNearestSunday = "NEAREST_SUNDAY";   

            //String, welcher "Next Day" enthält
            string sNextDay = "NEXT_DAY";      

            //temporärer Datum
            DateTime dtTemp = new DateTime(iYear, 1, 1);

            // Datei existiert?
             if (!File.Exists(sFileName))
                 return false;

             //Datei lesen
             try
             {
                 // FileShare.None keeps other openers out while reading; the using block closes
                 // the stream even when a line throws.
                 using (StreamReader sr = new StreamReader(new FileStream(sFileName, FileMode.Open,
                                                                          FileAccess.Read, FileShare.None)))
                 {
                     //Datei bis zum Ende lesen
                     while (sr.Peek() >= 0)
                     {
                         //Ereignis speichern
                         string sEvent = sr.ReadLine();

                         //Leerzeilen und Kommentaren überspringen
                         if (sEvent.StartsWith("//") || sEvent.Length == 0)
                         {
                             // Lines starting with "//" and empty lines are skipped before any
                             // parsing, so they never reach the colon search.
                             continue;
                         }

                         //Index, wo sich der erste ":" im Ereignis befindet
                         int iIndex = sEvent.IndexOf(":");

                         //Index, wo sich der erste ";" im Ereignis befindet
                         int nIndexEnd = sEvent.IndexOf(";");

                         //Halber Tag???
                         int nIndexHalf = sEvent.IndexOf("(1/2)", iIndex);

                         //Easter Sunday?
                         int nIndexEaster = sEvent.IndexOf("***", iIndex);

                         //Mlutipler Tag?
                         int nIndexMultipleDay = sEvent.IndexOf("+++", iIndex);

                         //Letzte Tag im Monat / Jr ?
                         int nIndexLastWeekDay = sEvent.IndexOf("---", iIndex);

                         //Busstag?
                         int nIndexBusstag = sEvent.IndexOf("&&&", iIndex);

                         //Nahesten Sonntag?
                         int nIndexNearestSunday = sEvent.IndexOf(sNearestSunday, iIndex);
                         // All markers are searched from the first colon on, so the name part
                         // before it cannot trigger a rule. A line without a colon gives iIndex
                         // -1, which these IndexOf calls reject with an exception that ends the
                         // read. The value part of each rule ends at the first semicolon.
                         int nIndexNextDay = sEvent.IndexOf(sNextDay, iIndex);

                         //Busstag?
                         if (nIndexBusstag != -1)
                         {
                             // Markers are checked in a fixed order: "&&&" for the Wednesday
                             // before Advent, then "***" for Easter plus the signed number of days
                             // up to the semicolon. For example, "Name:***-2;" gives the Friday
                             // before Easter. Only the first matching marker in this order is
                             // used.
                             AddToArray(sEvent.Substring(0, iIndex), Busstag(iYear));
                         }
                            // if the Easter date is found
                         else if (nIndexEaster != -1)
                            {
                                //nach den zu erstenden Ereignis suchen
                                int nIndexBegin = nIndexEaster + 3;

                                //unschöntigkeiten entfernen
                                string sNoOfDays = sEvent.Substring(nIndexBegin, nIndexEnd - nIndexBegin);

                                // Ostertager und Ereignisse hinzufügen
                                AddToArray(sEvent.Substring(0, iIndex),
                                    EasterDate(iYear).Add(new System.TimeSpan(ConvertStringToInt(sNoOfDays), 0, 0, 0)));
                            }
                            //multipler Tag?
                            else if (nIndexMultipleDay != -1)
                            {
                                // Form "Name:+++M,W,N;" gives the Nth weekday W of month M, e.g.
                                // "+++5,0,2;" in 2024 is Sunday May 12.
                                int nIndexBegin = nIndexMultipleDay + 3;
                                int nIndexSeparator = sEvent.IndexOf(",", nIndexBegin);
                                if (nIndexSeparator != -1)
                                {
                                    int nSndIndexSeparator = sEvent.IndexOf(",", nIndexSeparator + 1);
                                    if (nSndIndexSeparator != -1)
                                    {
                                        // Both commas must be present; otherwise the line is
                                        // silently skipped.
                                        string sMonth = sEvent.Substring(nIndexBegin, nIndexSeparator - nIndexBegin);
                                        string sDay = sEvent.Substring(nIndexSeparator + 1,
                                                                       nSndIndexSeparator - nIndexSeparator - 1);
                                        string sNoOfWeek = sEvent.Substring(nSndIndexSeparator + 1,
                                                                            nIndexEnd - nSndIndexSeparator - 1);

                                        AddToArray(sEvent.Substring(0, iIndex),
                                            GetOcurenceInMonth(ConvertStringToInt(sDay), iYear,
                                                ConvertStringToInt(sMonth), ConvertStringToInt(sNoOfWeek)));
                                    }
                                }

                            }
                            //letzter angegebener Tag im Jahr? (z.B. 21.06 => Lettizter Montag im Juni)
                            else if (nIndexLastWeekDay != -1)
                            {
                                // Form "Name:---M,W;" gives the last weekday W of month M.
                                int nIndexBegin = nIndexLastWeekDay + 3;
                                int nIndexSeparator = sEvent.IndexOf(",", nIndexBegin);
                                if (nIndexSeparator != -1)
                                {
                                    string sMonth = sEvent.Substring(nIndexBegin, nIndexSeparator - nIndexBegin);
                                    string sDay = sEvent.Substring(nIndexSeparator + 1,
                                                                   nIndexEnd - nIndexSeparator - 1);

                                    AddToArray(sEvent.Substring(0, iIndex),
                                        GetLastOcurenceInMonth(ConvertStringToInt(sDay), iYear,
                                            ConvertStringToInt(sMonth)));
                                }

                            }
                            //nahesten Sonntag im Monat
                            else if (nIndexNearestSunday != -1)
                            {
                                // Form "Name:NEAREST_SUNDAYM,D;" gives the Sunday within three
                                // days of day D in month M.
                                int nIndexBegin = nIndexNearestSunday + sNearestSunday.Length;
                                int nIndexSeparator = sEvent.IndexOf(",", nIndexBegin);
                                if (nIndexSeparator != -1)
                                {
                                    string sMonth = sEvent.Substring(nIndexBegin, nIndexSeparator - nIndexBegin);
                                    string sDay = sEvent.Substring(nIndexSeparator + 1,
                                                                   nIndexEnd - nIndexSeparator - 1);

                                    AddToArray(sEvent.Substring(0, iIndex),
                                        GetNearestSunday(ConvertStringToInt(sMonth), iYear,
                                            ConvertStringToInt(sDay)));
                                }
                            }

                                //Einfacher Termin, z.B. 01.12 - TIMESPAN_DATE	
                            else
                            {
                                // Remaining lines are plain dates: "Name:M,D;", "Name:M,D,YYYY;"
                                // or the half-day form "Name:(1/2)M,D;". Lines without any comma
                                // are skipped.
                                int nIndexSep;
                                if ((nIndexMultipleDay == -1) && (nIndexEaster == -1)
                                && (nIndexLastWeekDay == -1) && (nIndexNearestSunday == -1))
                                {
                                    //Komma finden
                                    nIndexSep = sEvent.IndexOf(",");

                                    //Ohne Komma?
                                    if (nIndexSep == -1)
                                    {
                                        continue;
                                    }

                                    //Halber Tag?
                                    if (nIndexHalf != -1)
                                    {
                                        // Skips the colon and the five characters "(1/2)", six in
                                        // all, and drops the final character, e.g. "X:(1/2)12,24;"
                                        // leaves "12,24".
                                        string sDate = sEvent.Substring(iIndex + 6, sEvent.Length - iIndex - 7);

                                        nIndexSep = sDate.IndexOf(",");

                                        if (nIndexSep == -1)
                                        {
                                            continue;
                                        }

                                        string sMonth = sDate.Substring(0, nIndexSep);
                                        // The day is everything after the comma, so "1,15" gives "15".
                                        string sDay = sDate.Substring(nIndexSep + 1);

                                        // Half-day dates always use the requested year, and
                                        // continue stops the general comma parsing below from
                                        // adding the line a second time.
                                        AddToArray(sEvent.Substring(0, iIndex),
                                            new DateTime(iYear, (ConvertStringToInt(sMonth)),
                                                (ConvertStringToInt(sDay)), 0, 0, 0));
                                        continue;
                                    }
                                }

                                //Mit Komma
                                int iSepIndex = sEvent.IndexOf(",");
                                // The first comma separates month from day; a second, distinct
                                // last comma marks the three-field form with an explicit year.
                                if (iSepIndex != -1)
                                {
                                    //Letzter Komma finden
                                    int iLastSepIndex = sEvent.LastIndexOf(",");
                                    if ((iLastSepIndex != -1) && (iLastSepIndex != iSepIndex))
                                    {
                                        //Jahr finden
                                        string sYear = sEvent.Substring(iLastSepIndex + 1, 4);
                                        //Monat finden
                                        string sMonth = sEvent.Substring(iIndex + 1, iSepIndex - iIndex - 1);

                                        // The form is "Name:M,D,YYYY;", so the day ends at the last comma.
                                        string sDay = sEvent.Substring(iSepIndex + 1, iLastSepIndex - iSepIndex - 1);

                                        // The year is the four characters after the last comma, so
                                        // such an entry keeps its own year rather than iYear, e.g.
                                        // "Name:5,8,1990;" stays in 1990.
                                        dtTemp = new DateTime(ConvertStringToInt(sYear), ConvertStringToInt(sMonth),
                                            ConvertStringToInt(sDay), 0, 0, 0);

                                        AddToArray(sEvent.Substring(0, iIndex), dtTemp);
                                    }
                                    else
                                    {
                                        //Monat finden
                                        string sMonth = sEvent.Substring(iIndex + 1, iSepIndex - iIndex - 1);
                                        // Without a year, the day runs from the comma to the first
                                        // semicolon and the requested year is used.
                                        string sDay = sEvent.Substring(iSepIndex + 1, nIndexEnd - iSepIndex - 1);

                                        dtTemp = new DateTime(iYear, ConvertStringToInt(sMonth),
                                            ConvertStringToInt(sDay), 0, 0, 0);

                                        AddToArray(sEvent.Substring(0, iIndex), dtTemp);
                                    }
                                }
                            }
                            //Berechnungen traffen und Ereignisse wurden zum Array hinzugefügt
                        } // End while
                    }     //End Using
            }
                //Wenn irgendwelche Fehlermeldungten erührt
            catch (Exception e)
            {
                // Exceptions end the reading. Entries added before the failing line stay in the
                // list, and the method returns false, as when the file does not exist.
                Console.WriteLine("The process failed: {0}", e.ToString());
                return false;
            }

            //Alles klappt
             return true;
        }
    }
}
