using System;
using System.Data.SQLite;

namespace Raumplaner2
{
    /// <summary>
    /// The licence models, in the order they are stored. License starts at Free.
    /// </summary>
    public enum ProgramLicenceModel
    {
        Free,
        Undefined,
        Basis,
        Plus,
        Premium,
        Professional
    }

    /// <summary>
    /// Keeps the licence (program main version, date, model) in its own password-protected SQLite
    /// file. Errors are passed on as SQLiteException.
    /// </summary>
    public class SqliteLicence
    {
        private string m_sConnentionString = "";

        // Opens or creates the file and creates the table when it is missing.
        public void Fill(string sFile, string sPassword)
        {
            m_sConnentionString = "Data Source=" + sFile + ";Version=3;Password=" + sPassword + ";";
            DoCommand("CREATE TABLE IF NOT EXISTS licence (version INTEGER, date TEXT, model INTEGER);");
        }

        // Replaces the stored licence.
        public void SetLicence(int iVersion, DateTime dt, ProgramLicenceModel model)
        {
            DoCommand("DELETE FROM licence;");
            DoCommand("INSERT INTO licence (version, date, model) VALUES (@p0, @p1, @p2);", iVersion, dt.ToString("u"), (int)model);
        }

        // Leaves both values as they are when no licence is stored.
        public void GetInfo(ref int iVersion, ref ProgramLicenceModel model)
        {
            using (SQLiteConnection con = new SQLiteConnection(m_sConnentionString))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT version, model FROM licence;", con))
                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        iVersion = rdr.GetInt32(0);
                        model = (ProgramLicenceModel)rdr.GetInt32(1);
                    }
                }
            }
        }

        private void DoCommand(string sql, params object[] aValues)
        {
            using (SQLiteConnection con = new SQLiteConnection(m_sConnentionString))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, con))
                {
                    for (int i = 0; i < aValues.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + i, aValues[i]);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
