using System;
using System.Windows.Forms;
using System.Timers;
using Unity.Config;
using Unity_Common_Lib;
using Unity.Extension;

namespace Unity.Commands {
    internal class Command_RGB : Command {
        private static RGBForm _rgbForm;
        private static System.Timers.Timer _rgbTimer = null;
        private static bool _toggleStatus = false;
        private static string _processName;

        public Command_RGB() {
            name = "RGB";
            keyword = "rgb";
            description = "rgb - Red, Green and Blue will flash on the screen respectively. 'rgb bsp' - Minimises BroadSign while playing rgb. 'rgb bsp off' - Turns off rgb. 'rgb bsp on 120' - Plays rgb for 2 minutes. 'rgb bsp custom 255,0,0' - Plays Red as Default.";
            tooltip = "RGB";
        }

        public override LOG_TYPE Execute(string[] args, out string result, string ext) {
            bool success = false;
            string resultString = "";
            try {
                MethodInvoker InvokeMethod = null;
                bool customArgs = false;

                object[] coloursparam = null;

                _toggleStatus = !_toggleStatus;//Toggle On and Off

                if (args.Length > 1)
                {
                    if (args[1] == "off")
                    {
                        _toggleStatus = false;
                    }
                    else if (args[1] == "on")
                    {
                        _toggleStatus = true;
                    }else if (args[1] == "custom") {
                        customArgs = true;
                    }
                }

                if (customArgs) {
                    try {
                        String coloursArg = args[2];
                        String[] coloursArr = coloursArg.Split(',');

                        coloursparam = new object[3] { System.Convert.ToInt32(coloursArr[0]),
                                                                            System.Convert.ToInt32(coloursArr[1]),
                                                                            System.Convert.ToInt32(coloursArr[2])
                                                                        };
                    } catch (Exception e) { }
                }

                if (!_toggleStatus)
                {
                    StopProcess();
                    resultString = "Closed RGB Window!";
                    success = true;
                }
                else
                {
                    if (Program.Controller.MainForm.InvokeRequired)
                    {
                        EngineerForm form = Program.Controller.MainForm;

                        if (InvokeMethod == null) {
                            InvokeMethod = delegate () { DisplayRGBWindow(coloursparam, null); };
                        }
                        form.Invoke(InvokeMethod);
                    }

                    if (_rgbTimer == null)
                    {
                        _rgbTimer = new System.Timers.Timer();
                        _rgbTimer.Elapsed += new ElapsedEventHandler(rgbTimedEvent);

                        int rgbTimeout = Config.Settings.rgbTimer;

                        if (!customArgs) {
                            if (args.Length > 2) {
                                int timeout = System.Convert.ToInt32(args[2]);

                                if (timeout > 0) {
                                    rgbTimeout = timeout;
                                }
                            }
                        } else {
                            if (args.Length > 3) {
                                int timeout = System.Convert.ToInt32(args[3]);

                                if (timeout > 0) {
                                    rgbTimeout = timeout;
                                }
                            }
                        }

                        double intervalMs = (rgbTimeout) * 1000;

                        _rgbTimer.Interval = intervalMs;

                        _rgbTimer.Enabled = true;
                        _rgbTimer.Start();

                        Program.Controller.Log("Start RGB. Duration: " + (_rgbTimer.Interval / 1000), LOG_TYPE.INFO);
                        resultString = "RGB Running On All Screens! Duration: " + (_rgbTimer.Interval / 1000);

                        _processName = "";
                        if (args.Length > 0)
                        {
                            _processName = args[0];
                            Program.Controller.Log("Process Minimised: " + _processName, LOG_TYPE.INFO);
                            MinMaxWindow.ToggleMinimized(_processName);
                        }

                        success = true;
                    }
                }

            } catch (Exception e) {
                Program.Controller.Log("Unable to play RGB! Exception: " + e.Message, LOG_TYPE.INFO);
            }

            if(!success) {
                resultString = "RGB process failed to run!";
            }

            result = resultString;
            return LOG_TYPE.INFO;
        }

        public void RGBWindowClosedCallback() {
            try {
                _toggleStatus = false;
            } catch (Exception e) {
            }
        }

        private static void rgbTimedEvent(Object source, ElapsedEventArgs e) {
            StopProcess();
        }

        private static void StopProcess() {
            try {
                //Stop timer
                _rgbTimer.Stop();
                _rgbTimer.Dispose();
                _rgbTimer = null;

                //Close RGB windows
                if (Program.Controller.MainForm.InvokeRequired)
                {
                    Program.Controller.MainForm.Invoke(new MethodInvoker(delegate () { DisposeRGBWindow(null, null); }));
                }

                if(_processName != "")
                {
                    Program.Controller.Log("Process Maximised: " + _processName, LOG_TYPE.INFO);

                    MinMaxWindow.ToggleMinimized(_processName);
                }
            } catch (Exception e) {
                Program.Controller.Log("Process closed, Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        private void DisplayRGBWindow(object colours, EventArgs e) {
            try {
                if (_rgbForm == null) {
                    _rgbForm = new RGBForm(colours,RGBWindowClosedCallback);

                    _rgbForm.Show();
                }

            } catch (Exception ex) {

                Program.Controller.Log("Unable to show RGB Window. Exception: " + ex.Message, LOG_TYPE.ERROR);
            }
        }

        private static void DisposeRGBWindow(object sender, EventArgs e) {
            try {

                _rgbForm.Close();
                _rgbForm.Dispose();
                _rgbForm = null;

                Program.Controller.MainForm.CursorStatus(true);

            }
            catch (Exception ex) {

                Program.Controller.Log("Unable to close RGB Window. Exception: " + ex.Message, LOG_TYPE.ERROR);
            }
        }
    }
}
