/*
 * Checks the static helpers of ExchangeSupport against fixed inputs and against sample files.
 * Samples writes those files, such as an applicationHost.config and a directory LDIF, and points
 * environment variables at them. Each test sets the samples it depends on first, because those
 * variables and the registry belong to the whole process and keep what earlier tests left. The
 * storage group and database checks go through Configuration. It joins each of the four lists that
 * GetSG_DBConfiguration fills with "|", so one Assert.Equal compares the status and all four
 * lists.
 */
using System;
using System.Collections;
using RENRILIO;
using Xunit;

public class ExchangeTests
{
    [Fact]
    public void GetNETBIOSNameGivesTheFirstLabelInCapitals()
    {
        Assert.Equal("LOCALHOST", ExchangeSupport.GetNETBIOSName("localhost"));
        // A name that does not resolve gives an empty string rather than an exception.
        Assert.Equal("", ExchangeSupport.GetNETBIOSName("no-such-host.invalid"));
    }

    [Fact]
    public void GetVersionNumberReadsTheFileVersion()
    {
        Assert.Equal("1.0.0.0", ExchangeSupport.GetVersionNumber(typeof(ExchangeSupport).Assembly.Location));
        // A missing file gives the text "Exception" instead of throwing.
        Assert.Equal("Exception", ExchangeSupport.GetVersionNumber("/no/such/file.dll"));
    }

    [Fact]
    public void CheckSameVolumesComparesTheDrives()
    {
        Assert.True(ExchangeSupport.Check_Same_Volumes(@"D:\Logs".ToCharArray(), @"D:\Data\db.edb".ToCharArray()));
        Assert.False(ExchangeSupport.Check_Same_Volumes(@"D:\Logs".ToCharArray(), @"E:\Data\db.edb".ToCharArray()));
    }

    [Fact]
    public void WindowsAuthEnabledOrNotReadsTheChosenSetting()
    {
        string sample = Samples.Text("applicationHost.config");
        Samples.Use("IIS_APPLICATIONHOST_CONFIG", sample);
        Assert.True(ExchangeSupport.WindowsAuthEnabledOrNot(true));
        Assert.False(ExchangeSupport.WindowsAuthEnabledOrNot(false));

        // Swapping the two values flips both answers. With true the enabled attribute is read,
        // with false useKernelMode.
        Samples.Use("IIS_APPLICATIONHOST_CONFIG", sample.Replace("enabled=\"true\" useKernelMode=\"false\"", "enabled=\"false\" useKernelMode=\"true\""));
        Assert.False(ExchangeSupport.WindowsAuthEnabledOrNot(true));
        Assert.True(ExchangeSupport.WindowsAuthEnabledOrNot(false));

        // With the variable unset no config is found, and the answer is false.
        Samples.Use("IIS_APPLICATIONHOST_CONFIG", null);
        Assert.False(ExchangeSupport.WindowsAuthEnabledOrNot(true));
    }

    [Fact]
    public void GetExchangeSearcherFindsTheServerObject()
    {
        Samples.Use("DIRECTORY_LDIF", Samples.Text("exchange.ldif"));
        Assert.NotNull(ExchangeSupport.GetExchangeSearcher("localhost"));
        // The sample's server object is for localhost, so this machine's name finds nothing.
        Assert.Null(ExchangeSupport.GetExchangeSearcher(Environment.MachineName));
    }

    static object[] Configuration()
    {
        ArrayList passGrp = new ArrayList(), failGrp = new ArrayList(), passDB = new ArrayList(), failDB = new ArrayList();
        int status = ExchangeSupport.GetSG_DBConfiguration(passGrp, failGrp, passDB, failDB);
        return new object[] { status, string.Join("|", passGrp.ToArray()), string.Join("|", failGrp.ToArray()),
            string.Join("|", passDB.ToArray()), string.Join("|", failDB.ToArray()) };
    }

    [Fact]
    public void GetSG_DBConfigurationChecksTheClusterServersGroupsAndDatabases()
    {
        Samples.Use("DIRECTORY_LDIF", Samples.Text("exchange.ldif"));
        // The cluster value names localhost, so the sample's server object is checked. This gives
        // status 1, with the second storage group and the public folder database failing.
        Samples.Registry(@"Microsoft\Exchange\Cluster", "ServerName_MSExchangeSA1", "localhost");
        Assert.Equal(new object[] { 1, "CN=First Storage Group", "CN=Second Storage Group", "Mailbox Database", "Public Folder Database" },
            Configuration());
    }

    [Fact]
    public void GetSG_DBConfigurationChecksThisMachineWithoutACluster()
    {
        string sample = Samples.Text("exchange.ldif");
        Samples.Use("DIRECTORY_LDIF", sample);
        // With SOFTWARE emptied there is no cluster key, so the check falls to this machine, and
        // against the unchanged sample the status is 1.
        Samples.Registry();
        Assert.Equal(1, Configuration()[0]);

        // This machine's server object, with only the storage group that passes
        Samples.Use("DIRECTORY_LDIF", sample.Substring(0, sample.IndexOf("dn: CN=Second Storage Group"))
            .Replace("LOCALHOST", ExchangeSupport.GetNETBIOSName(Environment.MachineName)));
        // With the failing group cut off and the server object renamed for this machine, every
        // group and database passes and the status is 0.
        Assert.Equal(new object[] { 0, "CN=First Storage Group", "", "Mailbox Database", "" }, Configuration());
    }
}
