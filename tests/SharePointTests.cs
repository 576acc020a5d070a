/*
 * Drives SharePoint_Control through a farm described in a sample XML file and an installed-product
 * value in the test registry. Samples.Use points SHAREPOINT_FARM at the XML file, and the product
 * value is written under the version's hive. Initialize calls the private initializeSPData by
 * reflection, then reads the SPData.txt it writes to the current folder, which Samples sets to the
 * tests' own temporary folder. The getters are asserted after Initialize, since they give what
 * that run recorded. Variants of the farm come from string replacements on the sample, such as a
 * changed version or a removed server.
 */
using System.IO;
using System.Reflection;
using RENRILIO;
using Xunit;

public class SharePointTests
{
    /// <summary>
    /// {0} takes the version's hive, for example 15.0.
    /// </summary>
    const string InstalledProducts = @"Microsoft\Shared Tools\Web Server Extensions\{0}\WSS\InstalledProducts";
    const string Server2013 = "C5D855EE-F32B-4A1C-97A8-F0A28CE02F9C";

    // Runs initializeSPData, as the checker calls it by name, on the farm and product given
    static string[] Initialize(string farm, string hive, string product)
    {
        Samples.Use("SHAREPOINT_FARM", farm);
        // The product given becomes the value of one fixed product code under that hive; each call
        // empties SOFTWARE first, so no earlier product is left.
        Samples.Registry(string.Format(InstalledProducts, hive), "90150000-1000-0000-1000-0000000FF1CE", product);
        // The method is private and static, so it is reached by reflection with a null target and
        // its one string argument.
        typeof(SharePoint_Control).GetMethod("initializeSPData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "" });
        return File.ReadAllLines("SPData.txt");
    }

    [Fact]
    public void InitializeSPDataWritesTheFarmAndTheGettersGiveIt()
    {
        string crawl = "Search Application: \"Search Service Application\" CrawlStatus: Idle";
        // The administrator and crawl lines end each entry with a comma, which the getters below
        // drop when they split the entries.
        Assert.Equal(new[] { "SPVersion:15.0.4569.1000", "IsFarm:Distributed", @"SPAdministrators:EXAMPLE\spadmin,BUILTIN\Administrators,",
            "SACrawlStatus:" + crawl + ",", "SAQueryStatus:Online" }, Initialize(Samples.Text("farm.xml"), "15.0", Server2013));
        // A Distributed farm gives 0 here.
        Assert.Equal(0, SharePoint_Control.isFarm());
        Assert.Equal("15.0.4569.1000", SharePoint_Control.getFarmVersion());
        Assert.Equal(new[] { @"EXAMPLE\spadmin", @"BUILTIN\Administrators" }, SharePoint_Control.GetSPAdminUser());
        Assert.Equal(new[] { crawl }, SharePoint_Control.GetSACrawlStatus());
        Assert.Equal(new[] { "Online" }, SharePoint_Control.GetSAQueryStatus());
    }

    [Theory]
    [InlineData("15.0.4569.1000", "15.0", "9FF54EBC-8C12-47D7-854F-3865D4BE8118")]
    [InlineData("14.0.4762.1000", "14.0", "3FDFBCC8-B3E4-4482-91FA-122C6432805C")]
    public void InitializeSPDataSkipsTheSearchTestsBelowServer2010SP1(string version, string hive, string product)
    {
        string farm = Samples.Text("farm.xml").Replace("15.0.4569.1000", version).Replace("<Server Name=\"SP2\" />", "");
        string[] lines = Initialize(farm, hive, product);
        Assert.Equal("IsFarm:Standalone", lines[1]);
        // In both cases, a 15.0 farm with another product value and a 14.0.4762 farm, this note is
        // written in place of a status.
        Assert.Equal("SACrawlStatus: The test is performed for SharePoint Server 2010 SP1 or later and SharePoint Server 2013", lines[3]);
        Assert.Equal("SAQueryStatus: The test is performed for SharePoint Server 2010 SP1 or later and SharePoint Server 2013", lines[4]);
    }

    [Theory]
    [InlineData("16.0.4351.1000", "16.0", "435D4D60-F4CF-421D-ABC8-129E4B57F7A6", 1)]
    [InlineData("15.0.4569.1000", "15.0", Server2013, 0)]
    [InlineData("14.0.7015.1000", "14.0", "00000000-0000-0000-0000-000000000000", 1)]
    public void IsSharePointFoundationOnlyReadsTheVersionsHive(string version, string hive, string product, int foundationOnly)
    {
        Initialize(Samples.Text("farm.xml").Replace("15.0.4569.1000", version), hive, product);
        // Only the Server2013 value under the 15.0 hive gives 0; the other two cases give 1.
        Assert.Equal(foundationOnly, SharePoint_Control.isSharePointFoundationOnly());
    }

    [Fact]
    public void CheckIfAdministratorProbesEverySite()
    {
        string farm = Samples.Text("farm.xml");
        Samples.Use("SHAREPOINT_FARM", farm);
        // The sample has a site with QuotaReadable="false", which gives 1. Once every site is
        // readable the answer is 0, and with no farm it is 1.
        Assert.Equal(1, SharePoint_Control.CheckIfAdministrator());
        Samples.Use("SHAREPOINT_FARM", farm.Replace(" QuotaReadable=\"false\"", ""));
        Assert.Equal(0, SharePoint_Control.CheckIfAdministrator());
        Samples.Use("SHAREPOINT_FARM", null);
        Assert.Equal(1, SharePoint_Control.CheckIfAdministrator());
    }

    [Fact]
    public void IsMultipleSPSearchCountsTheOnlineHelpSearchInstances()
    {
        Samples.Use("SHAREPOINT_FARM", Samples.Text("farm.xml"));
        // The sample farm gives 1, and an unset SHAREPOINT_FARM gives 2.
        Assert.Equal(1, SharePoint_Control.isMultipleSPSearch());
        Samples.Use("SHAREPOINT_FARM", null);
        Assert.Equal(2, SharePoint_Control.isMultipleSPSearch());
    }

    [Fact]
    public void GetSPShellAdminGivesTheShellAdmins()
    {
        Samples.Use("SHAREPOINT_FARM", Samples.Text("farm.xml"));
        // spfarm appears here but not among the SPAdministrators above, so the two lists are read
        // from different parts of the farm.
        Assert.Equal(new[] { @"EXAMPLE\spadmin", @"EXAMPLE\spfarm" }, SharePoint_Control.GetSPShellAdmin());
    }
}
