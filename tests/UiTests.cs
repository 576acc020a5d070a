/*
 * Exercises the cnfchkui forms. The splash screen takes its titles from an uninstall entry in the
 * test registry. The settings classes give their property order and address converter to the grid,
 * and the frmSetParameters grid handles Tab. The forms are really shown so that their controls
 * have handles, and settings types are reached by name through the forms' assembly. Tab types into
 * the grid's in-place editor and then calls the grid's protected ProcessCmdKey by reflection with
 * a key message from that editor, which is how the grid commits an edit and moves on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using cnfchkui;
using Xunit;

public class UiTests
{
    const string Uninstall = @"Microsoft\Windows\CurrentVersion\Uninstall\Product";
    /// <summary>
    /// This key is where 32-bit programs are registered on 64-bit Windows; both keys end in the
    /// same subkey name.
    /// </summary>
    const string UninstallWow64 = @"Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Product";

    static string[] ShowSplash()
    {
        using (frmSplash splash = new frmSplash())
        {
            splash.Show();
            // The texts are read while the form is shown, before using disposes it.
            return new[] { splash.Text, splash.Controls["splashheaderlbl"].Text, splash.Controls["copyrightlbl"].Text };
        }
    }

    [Theory]
    [InlineData(Uninstall, "NetWorker Module for Microsoft", "NetWorker Module For Microsoft Config Checker", "NMM Config Checker v1.0.0.0")]
    [InlineData(UninstallWow64, "RENRILIO Avamar for Windows", "Avamar Config Checker", "Avamar Config Checker v1.0.0.0")]
    public void SplashShowsTheProductThatTheRegistryNames(string key, string displayName, string title, string header)
    {
        Samples.Registry(key, "DisplayName", displayName);
        // Samples.Registry empties SOFTWARE first, so only the one key of each case is present.
        Assert.Equal(new[] { title, header, "Copyright © RENRILIO" }, ShowSplash());
    }

    [Fact]
    public void SplashFallsBackToTheConfiguredProduct()
    {
        // A DisplayName that names neither product leaves the NMM title.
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
        // The converter's GetProperties gives the properties in the order asserted, which is not
        // alphabetical.
        PropertyDescriptorCollection properties = TypeDescriptor.GetConverter(value).GetProperties(value);
        Assert.Equal(order, string.Join(" ", properties.Cast<PropertyDescriptor>().Select(p => p.Name)));
    }

    [Fact]
    public void IPConverterTakesOnlyAnAddress()
    {
        TypeConverter converter = TypeDescriptor.GetProperties(typeof(frmSplash).Assembly.GetType("cnfchkui.RENRILIOClarion"))["Spa_IP_Address"].Converter;
        Assert.Equal("10.1.2.3", converter.ConvertFrom("10.1.2.3"));
        // A host name and an address of only two parts are both refused.
        Assert.ThrowsAny<Exception>(() => converter.ConvertFrom("spa.example"));
        Assert.ThrowsAny<Exception>(() => converter.ConvertFrom("10.1"));
    }

    static IEnumerable<Control> Inside(Control control)
    {
        // Depth first, each control comes after its own children.
        return control.Controls.Cast<Control>().SelectMany(child => Inside(child).Concat(new[] { child }));
    }

    // The grid's editor holding the text, then Tab as it reaches the grid from there; true when the grid keeps the key
    static bool Tab(PropertyGrid grid, string text)
    {
        // Single holds because the shown grid has exactly one TextBox, its in-place editor.
        Control editor = Inside(grid).OfType<TextBox>().Single();
        editor.Text = text;
        Message key = Message.Create(editor.Handle, 0x100, (IntPtr)Keys.Tab, IntPtr.Zero);
        // ProcessCmdKey is protected, so it is invoked by reflection; its result tells whether the
        // grid handled the key.
        return (bool)typeof(PropertyGrid).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(grid, new object[] { key, Keys.Tab });
    }

    [Fact]
    public void TabKeepsTheTypedSettingStepsToTheNextAndIsReleasedOnTheLast()
    {
        using (frmSetParameters parameters = new frmSetParameters(0))
        {
            parameters.Show();
            PropertyGrid grid = (PropertyGrid)parameters.Controls["propertyGrid"];
            GridItem[] settings = grid.SelectedGridItem.Parent.GridItems.Cast<GridItem>().ToArray();

            grid.SelectedGridItem = settings[0];
            // Tab on the first setting stores the typed text, moves the selection to the second
            // setting, and is reported as handled.
            Assert.True(Tab(grid, "corp"));
            Assert.Equal("corp", settings[0].PropertyDescriptor.GetValue(grid.SelectedObject));
            Assert.Equal(settings[1].Label, grid.SelectedGridItem.Label);

            grid.SelectedGridItem = settings[settings.Length - 1];
            // On the last setting the grid returns false, so the key passes on to the form, and
            // the selection stays put.
            Assert.False(Tab(grid, "admin"));
            Assert.Equal(settings[settings.Length - 1].Label, grid.SelectedGridItem.Label);
        }
    }

    [Fact]
    public void TheGridRefusesAnInvalidAddress()
    {
        using (frmSetParameters parameters = new frmSetParameters(0))
        {
            parameters.Show();
            ((ComboBox)parameters.Controls["settingsCombo"]).SelectedIndex = 2;
            PropertyGrid grid = (PropertyGrid)parameters.Controls["propertyGrid"];
            // The combo's third entry selects the settings object that has Spa_IP_Address.
            PropertyDescriptor spa = TypeDescriptor.GetProperties(grid.SelectedObject)["Spa_IP_Address"];
            // The selected item sits inside a category, so Parent.Parent is the root, and the
            // address is looked for across all categories.
            GridItem address = grid.SelectedGridItem.Parent.Parent.GridItems.Cast<GridItem>()
                .SelectMany(category => category.GridItems.Cast<GridItem>()).Single(item => item.PropertyDescriptor.Name == spa.Name);

            grid.SelectedGridItem = address;
            Tab(grid, "10.1.2.3");
            // It is selected again because the first Tab moved on, so the bad address goes into
            // the same setting.
            grid.SelectedGridItem = address;
            Tab(grid, "spa.example");
            // The converter refuses the host name, so the earlier valid address is kept.
            Assert.Equal("10.1.2.3", spa.GetValue(grid.SelectedObject));
        }
    }
}
