using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RS232_Display_Controller;
using RS232_Display_Controller.Classes;
using Unity.Config;
using Unity_Common_Lib;
using Xunit;

namespace Unity.Tests
{
    /// <summary>
    /// RS232 display control: MDC framing and replies, the command rows and their fallback file,
    /// and chk_serial / write_serial / rs against the serial display stand-in. The test process
    /// needs LD_PRELOAD=stubs/ptyshim/ptyshim.so so that Mono's SerialPort opens the pty.
    /// </summary>
    [Collection("Controller")]
    public class RS232Tests : IDisposable
    {
        private readonly ControllerFixture fixture;
        private readonly LineSink displayOutput = new LineSink();
        private readonly bool useSerial = Settings.useSerial;
        private readonly string manufacturer;
        private Process display;

        public RS232Tests(ControllerFixture fixture)
        {
            this.fixture = fixture;
            manufacturer = fixture.Controller.Unit.displayManufacturer;
            Settings.useSerial = true;
            fixture.Controller.Unit.displayManufacturer = "Samsung";
        }

        private string Link
        {
            get { return Path.Combine(Environment.CurrentDirectory, "COM" + Settings.comPort); }
        }

        // Starts the display stand-in on COM<comPort> and sets the serial port up again on it
        private void StartDisplay(string ids)
        {
            File.Delete(Link);
            ProcessStartInfo info = new ProcessStartInfo("python3", "-u " + Path.Combine(ControllerFixture.RepoRoot, "stubs", "serial-display", "serial_display.py")
                + " --port " + Settings.comPort + " --dir " + Environment.CurrentDirectory + " --ids " + ids)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            display = Process.Start(info);
            display.OutputDataReceived += (s, e) => { if (e.Data != null) displayOutput.Add(e.Data); };
            display.BeginOutputReadLine();
            Assert.True(ControllerFixture.WaitUntil(() => File.Exists(Link), 20), "the display stand-in did not start");
            Assert.True(fixture.Controller.SerialManager.SetUp(true));
        }

        private string Run(string commandLine, LOG_TYPE expected)
        {
            LOG_TYPE type;
            string result = fixture.Run(commandLine, out type);
            Assert.True(expected == type, commandLine + " -> " + type + ": " + result);
            return result;
        }

        public void Dispose()
        {
            if (display != null && !display.HasExited)
            {
                display.Kill();
                display.WaitForExit();
            }
            File.Delete(Link);
            Settings.useSerial = useSerial;
            fixture.Controller.Unit.displayManufacturer = manufacturer;
        }

        [Theory]
        [InlineData("11 01", "1", "AA 11 01 01 01 14")]   // set power on, monitor 1
        [InlineData("11", "3", "AA 11 03 00 14")]          // read power, monitor 3
        [InlineData("12 1E", "*", "AA 12 FE 01 1E 2F")]    // volume 30 to every monitor; checksum keeps the low byte
        public void CommandsAreFramedWithMonitorIdLengthAndChecksum(string message, string screenId, string frame)
        {
            byte[] built = new CommandBuilder().BuildCommand(message, screenId);
            Assert.Equal(frame, BitConverter.ToString(built).Replace("-", " "));
        }

        [Theory]
        [InlineData("AA FF 01 03 41 11 01 56", "1:ACK:11:01")]
        [InlineData("0A 00 AA FF 02 03 4E 12 01 65", "2:NAK:12:01")]             // noise before the header is skipped
        [InlineData("AA FF 01 03 41 11 01 57 AA FF 01 03 41 11 00 55", "1:ACK:11:00")] // a bad checksum drops the frame
        [InlineData("AA FF 01 03 41 11", null)]                                  // not all there yet
        public void RepliesAreParsedOnlyWhenWholeAndChecked(string received, string data)
        {
            List<byte> buffer = RS232_Display_Controller.COMController.ComController.HexToByte(received).ToList();
            CommandBuilder.CommandResponse response = new CommandBuilder().ParseResponse(buffer);
            Assert.Equal(data, response == null ? null : response.data);
        }

        [Fact]
        public void ParametersBecomeDataBytesAfterTheRowMessage()
        {
            ScreenBuilder builder = new ScreenBuilder();
            builder.BuildParamsData(new List<string> { "30", "255" });
            Assert.Equal("12 1E FF", builder.BuildCommandWithParamsData("12", builder.GetParamsData()));
            Assert.Equal("", builder.BuildCommandWithParamsData("", builder.GetParamsData()));
            Assert.ThrowsAny<Exception>(() => builder.BuildParamsData(new List<string> { "256" }));
        }

        [Fact]
        public void CommandRowsAreReadAndKeptInTheFallbackFile()
        {
            string served = File.ReadAllText(Path.Combine(ControllerFixture.RepoRoot, "stubs", "webapi", "data", "rs232_commands.json"));
            List<RSFormat> rows = new List<RSFormat>();
            RSMain.ConvertDataToRSFormat(JObject.Parse(served)["rs"].ToString(), rows);
            Assert.Equal("Full", RSMain.GetRSValueFromKey("power-on-id1", rows, "FullorMessageCommand"));
            Assert.Equal("Read", RSMain.GetRSValueFromKey("power-status", rows, "operation"));
            Assert.Equal("", RSMain.GetRSValueFromKey("no-such-command", rows, "message"));

            RSMain.WriteDataToFile(RSMain.SerializeJSONToString(rows));
            List<RSFormat> cached = RSMain.DeserializeJSONString(RSMain.GetDataFromFile(), new List<RSFormat>());
            Assert.Equal("12", RSMain.GetRSValueFromKey("volume", cached, "message"));
        }

        [Fact]
        public void CheckSerialTellsConnectedFailedAndDisabled()
        {
            Assert.True(fixture.Controller.SerialManager.SetUp(true));
            Assert.Equal("Serial Port failed to Connect on COM" + Settings.comPort, Run("chk_serial", LOG_TYPE.ERROR));

            StartDisplay("1");
            Assert.Equal("Serial Port Connected on COM" + Settings.comPort, Run("chk_serial", LOG_TYPE.SUCCESS));

            Settings.useSerial = false;
            Assert.Equal("Serial Port Communication disabled in preferences", Run("chk_serial", LOG_TYPE.INFO));
            // A whole frame sent before any set-up, which now fails, is refused.
            Assert.False(new Unity.Classes.SerialManager((message, type) => { }).SendCompleteCommand("AA11010114", response => { }));
        }

        [Fact]
        public void WriteSerialSendsTextAndBytesToTheDisplay()
        {
            StartDisplay("1");
            Assert.Contains("successfully written", Run("write_serial hello display", LOG_TYPE.SUCCESS));
            Assert.Contains("successfully written", Run("write_serial AA11010012 2", LOG_TYPE.SUCCESS));

            Assert.True(ControllerFixture.WaitUntil(() => displayOutput.Text.Contains("frame: AA 11 01 00 12"), 10), displayOutput.Text);
            Assert.Contains("text: 'hello display\\n'", displayOutput.Text);
        }

        [Fact]
        public void RsSendsCommandsAndReturnsTheDisplayReply()
        {
            StartDisplay("1");
            Assert.Equal("1.1:ACK:12:1E", Run("rs volume 1 30", LOG_TYPE.SUCCESS));
            Assert.Equal("1.1:ACK:11:01", Run("rs power-on-id1 1", LOG_TYPE.SUCCESS));
            Assert.Equal("0.Failed to receive response!", Run("rs power-status 2", LOG_TYPE.ERROR));
            Assert.Contains("frame: AA 12 01 01 1E 32", displayOutput.Text);
        }

        [Fact]
        public void RsReadOnEveryMonitorJoinsTheReplies()
        {
            StartDisplay("1-9");
            string expected = "1." + string.Join("|", Enumerable.Range(1, 9).Select(id => id + ":ACK:11:01"));
            Assert.Equal(expected, Run("rs power-status r*", LOG_TYPE.SUCCESS));
        }

        [Fact]
        public void RsUsesTheFallbackFileWhenTheServerFails()
        {
            StartDisplay("1");
            Run("rs volume 1 40", LOG_TYPE.SUCCESS);
            string url = Settings.rscommandsURL;
            Settings.rscommandsURL = "no_such_endpoint.php";
            try
            {
                Assert.Equal("1.1:ACK:12:28", Run("rs volume-status 1", LOG_TYPE.SUCCESS));
                // A cached row marked Full is still sent as the whole frame it holds.
                Assert.Equal("1.1:ACK:11:01", Run("rs power-on-id1 1", LOG_TYPE.SUCCESS));
            }
            finally
            {
                Settings.rscommandsURL = url;
            }
        }
    }
}
