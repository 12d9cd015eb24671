/*
 * Tests that local settings persist and that the online version check reads its answer, each test
 * against resources of its own. The constructor points XDG_CONFIG_HOME, which .NET on Unix uses
 * for the application data folder, at a new temporary folder. The web tests use either a local
 * HttpListener or a port with nothing listening on it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Raumplaner2;
using Xunit;

public class OptionsTests
{
    public OptionsTests()
    {
        // The settings file lies under the user's application data, here a folder of the test's own.
        string sDir = Path.Combine(Path.GetTempPath(), "planner-test-" + Guid.NewGuid().ToString("N"), "config");
        Directory.CreateDirectory(sDir);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sDir);
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port; stopping the listener at once frees
        // the port again, so the caller can listen on it or leave it unused.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return nPort;
    }

    [Fact]
    public void SavedSettingsAreReadBack()
    {
        SettingsToSave settings = SettingsLocal.Read();
        settings.duration = 90;
        settings.SortUpDown = false;
        settings.From = 7;
        settings.To = 19;
        settings.DB = "/tmp/praxis.db3";
        settings.MySql_activ = true;
        settings.behandlerKunde = DB_Connect.BehandlerKunde.Behandler;
        SettingsLocal.Save(settings);

        SettingsToSave read = SettingsLocal.Read();

        Assert.Equal(new object[] { 90, false, 7, 19, "/tmp/praxis.db3", true, DB_Connect.BehandlerKunde.Behandler },
            new object[] { read.duration, read.SortUpDown, read.From, read.To, read.DB, read.MySql_activ, read.behandlerKunde });
    }

    [Fact]
    public void AnUnreadableSettingsFileGivesTheDefaults()
    {
        // Builds the settings file's path from the application data folder and writes truncated
        // XML into it.
        string sFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + SettingsLocal.sFileSettingsLocalDir + "SettingsLocal.xml";
        File.WriteAllText(sFile, "<kaputt");

        SettingsToSave read = SettingsLocal.Read();

        // These are the values Read must fall back to when the XML cannot be parsed.
        Assert.Equal(new object[] { 30, true, 8, 18, "", false }, new object[] { read.duration, read.SortUpDown, read.From, read.To, read.DB, read.MySql_activ });
    }

    [Fact]
    public void TheNewestVersionIsReadFromTheWebSite()
    {
        string sWeb = "http://127.0.0.1:" + FreePort();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add(sWeb + "/");
            listener.Start();
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                // The server answers with the version only on the path Updates.g_sVersion, so a
                // request on any other path gets "?" and fails the test; the expected value also
                // lacks the trailing newline sent here.
                byte[] aBody = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == Updates.g_sVersion ? "2.5.0.0\n" : "?");
                context.Response.OutputStream.Write(aBody, 0, aBody.Length);
                context.Response.Close();
            });

            Assert.Equal("2.5.0.0", new Updates().GetVersionInfo(sWeb + Updates.g_sVersion));
            // Waiting surfaces any exception from the serving task before the listener is
            // disposed.
            serve.Wait();
        }
    }

    [Fact]
    public void AnUnreachableWebSiteGivesANotice()
    {
        Assert.Equal("nicht abrufbar", new Updates().GetVersionInfo("http://127.0.0.1:" + FreePort() + Updates.g_sVersion));
    }
}
