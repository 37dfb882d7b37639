using System;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using Unity.Classes;
using Unity.Extension;
using Unity_Common_Lib;
using Xunit;

namespace Unity.Tests
{
    [Collection("Controller")]
    public class UnitTests
    {
        private readonly ControllerFixture fixture;

        public UnitTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void UnitInfo_FilledFromServerForItsMac()
        {
            Unit unit = fixture.Controller.Unit;
            unit.unitId = 0;
            unit.location = "";
            unit.getInfoFromServer();

            Assert.Equal(12, unit.unitId);
            Assert.Equal("London, Reception", unit.location);
            Assert.Equal("Samsung", unit.displayManufacturer);
            Assert.Equal(12, Unit.getUnitIDFromServer(unit.macFilter.mac));
            Assert.Equal(0, Unit.getUnitIDFromServer("0000000000AA"));
            Assert.Equal("UK", Unit.getLocationGroupCode());
            Assert.Equal(0, Unit.UnitCentraStageSwitchToDefault());
        }

        [Fact]
        public void EmptyAll_MissingFolder_Fails()
        {
            Assert.False(new DirectoryInfo(Path.Combine(fixture.WorkDir, "no-such-folder")).EmptyAll());
        }

        [Theory]
        [InlineData(RegistryUtils.REG_TYPE.REG_TYPE_DWORD, 42)]
        [InlineData(RegistryUtils.REG_TYPE.REG_TYPE_SZ, "42")]
        public void Registry_IntValue_ReadBackAsAskedType(RegistryUtils.REG_TYPE asType, object expected)
        {
            string key = @"SOFTWARE\UnityTests\" + Guid.NewGuid().ToString("N");
            RegistryUtils registry = new RegistryUtils();
            try
            {
                Assert.True(registry.Write(key, 42, "count"));
                Assert.Equal(expected, registry.Read(key, "count", asType));
                Assert.Equal("42", RegistryUtils.ReadSZ("count", key + @"\"));
                Assert.Null(registry.Read(key, "absent", asType));
            }
            finally
            {
                registry.DeleteKey(key);
            }
        }

        [Fact]
        public void InstalledProgram_FoundByDisplayNameInUninstallKey()
        {
            string id = Guid.NewGuid().ToString("N");
            string entry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\UnityTest" + id;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(entry))
            {
                key.SetValue("DisplayName", "Test Player " + id);
                key.SetValue("DisplayVersion", "1.2.3");
            }
            try
            {
                Assert.Equal("1.2.3", Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry32, "test player " + id, "DisplayVersion"));
                Assert.Equal("", Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry32, "test player " + id, "Publisher"));
                Assert.Equal("", Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry64, Guid.NewGuid().ToString("N"), "DisplayVersion"));
                Assert.True(GlobalDeclaration.IsApplicationInstalled(id.ToUpperInvariant()));
                Assert.False(GlobalDeclaration.IsApplicationInstalled(Guid.NewGuid().ToString("N")));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(entry);
            }
        }

        [Fact]
        public void FullScreenshot_CoversAllScreens()
        {
            using (Bitmap screenshot = Unit.takeFullScreenshot())
            {
                Assert.NotNull(screenshot);
                Assert.Equal(fixture.Controller.Unit.ScreenBounds.Size, screenshot.Size);
            }
        }

        [Fact]
        public void ImageColourCount_CountsDistinctColours()
        {
            using (Bitmap image = new Bitmap(20, 10))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.Red);
                }
                Assert.Equal(1, Unit.getImageColourCount(image));

                image.SetPixel(0, 0, Color.Blue);
                image.SetPixel(19, 9, Color.Green);
                image.SetPixel(5, 5, Color.Blue);
                Assert.Equal(3, Unit.getImageColourCount(image));
            }
        }

        [Fact]
        public void Mac_IsAdapterAddressUnlessActiveMACSet()
        {
            MacFilter filter = new MacFilter();
            string adapterMac = filter.mac;
            Assert.NotEqual("", adapterMac);

            filter.activeMAC = "AABBCCDDEEFF";
            Assert.Equal("AABBCCDDEEFF", filter.mac);

            filter.activeMAC = "";
            Assert.Equal(adapterMac, filter.mac);
        }
    }
}
