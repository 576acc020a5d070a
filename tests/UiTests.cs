using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using cnfchkui;
using Xunit;

public class UiTests
{
    const string Uninstall = @"Microsoft\Windows\CurrentVersion\Uninstall\Product";
    const string UninstallWow64 = @"Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Product";

    static string[] ShowSplash()
    {
        using (frmSplash splash = new frmSplash())
        {
            splash.Show();
            return new[] { splash.Text, splash.Controls["splashheaderlbl"].Text, splash.Controls["copyrightlbl"].Text };
        }
    }

    [Theory]
    [InlineData(Uninstall, "NetWorker Module for Microsoft", "NetWorker Module For Microsoft Config Checker", "NMM Config Checker v1.0.0.0")]
    [InlineData(UninstallWow64, "RENRILIO Avamar for Windows", "Avamar Config Checker", "Avamar Config Checker v1.0.0.0")]
    public void SplashShowsTheProductThatTheRegistryNames(string key, string displayName, string title, string header)
    {
        Samples.Registry(key, "DisplayName", displayName);
        Assert.Equal(new[] { title, header, "Copyright © RENRILIO" }, ShowSplash());
    }

    [Fact]
    public void SplashFallsBackToTheConfiguredProduct()
    {
        Samples.Registry(Uninstall, "DisplayName", "Some other program");
        Assert.Equal("NetWorker Module For Microsoft Config Checker", ShowSplash()[0]);
    }

    [Theory]
    [InlineData("ConfigData", "ExchangeDomain ExchangeUsername ExchangePassword")]
    [InlineData("Exchange2003", "Domain Username Password")]
    [InlineData("SharePoint2003", "Domain Username Password")]
    [InlineData("RENRILIOClarion", "Admin_Username Admin_Password Spa_IP_Address Spb_IP_Address")]
    public void PropertySorterOrdersBySettingOrder(string settings, string order)
    {
        object value = Activator.CreateInstance(typeof(frmSplash).Assembly.GetType("cnfchkui." + settings));
        PropertyDescriptorCollection properties = TypeDescriptor.GetConverter(value).GetProperties(value);
        Assert.Equal(order, string.Join(" ", properties.Cast<PropertyDescriptor>().Select(p => p.Name)));
    }

    [Fact]
    public void IPConverterTakesOnlyAnAddress()
    {
        TypeConverter converter = TypeDescriptor.GetProperties(typeof(frmSplash).Assembly.GetType("cnfchkui.RENRILIOClarion"))["Spa_IP_Address"].Converter;
        Assert.Equal("10.1.2.3", converter.ConvertFrom("10.1.2.3"));
        Assert.ThrowsAny<Exception>(() => converter.ConvertFrom("spa.example"));
        Assert.ThrowsAny<Exception>(() => converter.ConvertFrom("10.1"));
    }

    // Tab as it reaches the grid from its editor; true when the grid keeps the key
    static bool Tab(PropertyGrid grid)
    {
        Message key = Message.Create(grid.Handle, 0x100, (IntPtr)Keys.Tab, IntPtr.Zero);
        return (bool)typeof(PropertyGrid).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(grid, new object[] { key, Keys.Tab });
    }

    [Fact]
    public void TabStepsThroughTheSettingsAndIsReleasedOnTheLast()
    {
        using (frmSetParameters parameters = new frmSetParameters(0))
        {
            parameters.Show();
            PropertyGrid grid = (PropertyGrid)parameters.Controls["propertyGrid"];
            GridItem[] settings = grid.SelectedGridItem.Parent.GridItems.Cast<GridItem>().ToArray();

            grid.SelectedGridItem = settings[0];
            Assert.True(Tab(grid));
            Assert.Equal(settings[1].Label, grid.SelectedGridItem.Label);

            grid.SelectedGridItem = settings[settings.Length - 1];
            Assert.False(Tab(grid));
            Assert.Equal(settings[settings.Length - 1].Label, grid.SelectedGridItem.Label);
        }
    }
}
