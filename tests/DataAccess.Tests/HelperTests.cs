/*
 * Checks DALHelper's server, schedule, settings and device helpers against a live PostgreSQL
 * database. Fixture rows are written through Db, and results are compared with values the test
 * computes independently, such as a size query or the machine's own network interfaces. Several
 * tests depend on the host running them: its name, its DNS entries and its interfaces.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using DataAccess;
using Xunit;

namespace DataAccess.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DatabaseAndServerFactsComeFromTheServer()
        {
            DALHelper helper = new DALHelper();
            string dbName = new DataBase().getDataBaseName();
            Assert.Equal("ONLINE", helper.getDataBaseStatus());
            Assert.Equal("ONLINE", helper.getPhotoDataBaseStatus());
            // Expected size in MB uses integer arithmetic: bytes / 8192 pages * 8 KB / 1024. For
            // example, 16,777,216 bytes gives 2048 pages, 16384 KB and 16 MB. The 0 below compares
            // the values to zero decimal places.
            long dataMb = Convert.ToInt64(Db.Scalar("SELECT pg_database_size(current_database()) / 8192 * 8 / 1024"));
            Assert.Equal(dataMb, helper.getDataBaseSize(dbName), 0);
            Assert.True(int.Parse(helper.getDataBaseLogSize(dbName)) > 0);
            // An unknown database gives the text "None.." rather than a number.
            Assert.Equal("None..", helper.getDataBaseLogSize("nosuchdb"));
            // Only the first word of server_version is compared, which drops anything after a
            // space.
            Assert.Equal(Db.Scalar("SHOW server_version").ToString().Split(' ')[0], helper.getSQLServerVersion());
            Assert.StartsWith("PostgreSQL", helper.getSQLServerEdition());
        }

        [Fact]
        public void ScheduleSyncAndDisplayIdsAreRead()
        {
            Db.Run("INSERT INTO ScheduleMast VALUES ('BACKUP','Running')");
            Db.Run("INSERT INTO SMSMast VALUES ('SMS','2026-05-01 10:30:00')");
            Db.Run("INSERT INTO SyncMast VALUES ('SY1','2026-05-01',0,0),('SY2','2026-05-03',0,0),('SY3','2026-05-09',2,0)");
            DALHelper helper = new DALHelper();
            Assert.Equal("Running", helper.getScheduleStatus("BACKUP"));
            // Dates come back as DateTime.ToString() text in the current culture, so the expected
            // values are formatted the same way.
            Assert.Equal(new DateTime(2026, 5, 1, 10, 30, 0).ToString(), helper.getLastScheduleRunDt("SMS"));
            Assert.Equal("", helper.getScheduleStatus("none"));
            Assert.Equal("", helper.getLastScheduleRunDt("none"));
            // SY3 has the latest date but holds 2 in its third column, and the expected result is
            // SY2's date, so that row is left out.
            Assert.Equal(new DateTime(2026, 5, 3).ToString(), helper.getLastSyncDate("SyncMastId LIKE 'SY%'"));
            Assert.Equal("", helper.getLastSyncDate("SyncMastId='none'"));
            // These helpers run the given query and return its scalar. A NULL result, as from the
            // max below SY1, gives "".
            Assert.Equal("SY2", DALHelper.getNextDisplayId("SELECT min(SyncMastId) FROM SyncMast WHERE SyncMastId > 'SY1'"));
            Assert.Equal("", DALHelper.getPrevDisplayId("SELECT max(SyncMastId) FROM SyncMast WHERE SyncMastId < 'SY1'"));
        }

        [Fact]
        public void SettingsKeptInTheDatabaseAreUpdated()
        {
            Db.Run("INSERT INTO ConfigMast (ConfigMastId, CharValue) VALUES ('#CM763','old')");
            Db.Run("INSERT INTO Company (CompanyId, AuthorisedPC) VALUES ('C1','AA11')");
            // The path contains a single quote, so the round trip shows that it is stored as
            // given.
            Assert.True(DALHelper.updateDataSendFilePath(@"C:\send\it's"));
            Assert.Equal(@"C:\send\it's", DALHelper.getDataSendFilePath());
            Assert.True(new DALHelper().updateMACAddressListToCompany("BB22"));
            // The new address is appended to the existing comma-separated list.
            Assert.Equal("AA11,BB22", Db.Scalar("SELECT AuthorisedPC FROM Company WHERE CompanyId='C1'"));
        }

        [Fact]
        public void AuthorisedDevicesAreListedAndUnregistered()
        {
            Db.Run("INSERT INTO AuthDevice (AuthDeviceId, SysName, MacId, AppPath, BranchId) VALUES " +
                "('AD1','PC1','AA,BB','C:\\app','BR1'),('AD2','PC2','CC','C:\\app','BR1'),('AD3','PC3','DD','C:\\app','BR1')");
            Assert.Equal("C:\\app", DALHelper.GetAuthorisedSettings("PC1", "BB").Tables[0].Rows[0]["AppPath"]);
            // A device matches only when its name and one entry of its MacId list both match.
            Assert.Empty(DALHelper.GetAuthorisedSettings("PC1", "CC").Tables[0].Rows);
            Assert.Equal("PC2", DALHelper.GetAuthDeviceById("AD2").Tables[0].Rows[0]["SysName"]);
            Assert.Equal(3, DALHelper.GeAuthDeviceList("BR1").Tables[0].Rows.Count);

            // The argument is an already quoted id list. Unregistered devices drop out of the list
            // but keep their row, with IsAuthDevice 0.
            Assert.True(DALHelper.UnRegisterAuthDevice("'AD1','AD2'"));
            Assert.Equal("AD3", DALHelper.GeAuthDeviceList("BR1").Tables[0].Rows[0]["AuthDeviceId"]);
            Assert.Single(DALHelper.GeAuthDeviceList("BR1").Tables[0].Rows);
            Assert.Equal(0, DALHelper.GetAuthDeviceById("AD1").Tables[0].Rows[0]["IsAuthDevice"]);
        }

        [Fact]
        public void VersionSyncDatesAreKeptByDeviceAndForThisMachine()
        {
            string machine = Environment.MachineName;
            string mac = DALHelper.GetMAC_AddressByHostName(machine);
            // VS1 carries this host's name and MAC, so the overloads without a device id, which
            // act on this machine's row, reach it.
            Db.Run("INSERT INTO AuthDevice (AuthDeviceId, AisCustId, SysName, MacId) VALUES ('VS1','','" + machine + "','" + mac + "'),('VS2','','other','x')");

            Assert.True(DALHelper.updateMajorVerSyncDt("VS2", "2026-02-01"));
            Assert.Equal(new DateTime(2026, 2, 1).ToString(), DALHelper.getMajorVerSyncDt("VS2"));
            Assert.True(DALHelper.updateMinorVerSyncDt("VS2", "2026-02-02"));
            Assert.Equal(new DateTime(2026, 2, 2).ToString(), DALHelper.getMinorVerSyncDt("VS2"));
            // Text that is not a date makes the update return false instead of throwing.
            Assert.False(DALHelper.updateMinorVerSyncDt("VS2", "not a date"));

            Assert.True(DALHelper.updateMajorVerSyncDt("2026-03-01"));
            Assert.True(DALHelper.updateMinorVerSyncDt("2026-03-02"));
            Assert.Equal(new DateTime(2026, 3, 1).ToString(), DALHelper.getMajorVerSyncDt());
            Assert.Equal(new DateTime(2026, 3, 2).ToString(), DALHelper.getMinorVerSyncDt());
            // VS1 is this machine's row, so the machine-wide update is visible under its id.
            Assert.Equal(new DateTime(2026, 3, 1).ToString(), DALHelper.getMajorVerSyncDt("VS1"));
        }

        [Fact]
        public void MacAddressIsThatOfTheInterfaceHoldingTheHostsAddress()
        {
            string machine = Environment.MachineName;
            // The expected MAC is found independently: the host's last IPv4 address, then the
            // interface holding it, then its physical address padded right with '0' to 12 hex
            // digits.
            IPAddress address = Dns.GetHostEntry(machine).AddressList.Last(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .First(n => n.GetIPProperties().UnicastAddresses.Any(u => u.Address.Equals(address)));
            string expected = nic.GetPhysicalAddress().ToString().PadRight(12, '0');

            Assert.Equal(expected, DALHelper.GetMAC_AddressByHostName(machine));
            // The list helper returns comma-separated addresses, and this host's address must be
            // among them.
            Assert.Contains(expected, DALHelper.GetMAC_AddressListByHostName(machine).Split(','));
            // 127.0.0.2 answers a ping, but no interface holds it: SendARP fails, the motherboard ID stands in.
            Assert.Equal(DALHelper.getMotherBoardID(), DALHelper.GetMAC_AddressByHostName("127.0.0.2"));
        }
    }
}
