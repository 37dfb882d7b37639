/*
 * Runs a display command over the serial line: Execute turns a command name and monitor id into a
 * message, sends it, and blocks its own thread until a reply comes back or a timer fires. The
 * message and its flags come from a command set that is fetched from a server for the unit and
 * saved to a local file. That file is read back instead when the server reply is unusable, the
 * serial line is disabled, or the line is disconnected. Replies arrive through callbacks and are
 * handed back through the instance's response fields, while one static timer shared by all
 * instances sets the timed-out flag. Results are strings prefixed "1." on success and "0." on
 * failure.
 */
using RS232_Display_Controller;
using RS232_Display_Controller.Classes;
using Unity.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Timers;
using Unity.Config;
using Unity_Common_Lib;
using Unity;
using RS232_Display_Controller.COMController;

namespace Unity.Commands
{
    class Command_RS232 : Command
    {
        // Response timeout to timeout if a response does not return in 3 seconds
        static System.Timers.Timer _responseTimer = new System.Timers.Timer();
        /// <summary>
        /// Multiplied by 1000 for the timer interval, so a reply gets 3000 ms before
        /// RSResponseTimeOut runs.
        /// </summary>
        static int ResponseTimeout = 3; // In secs
        /// <summary>
        /// Holds the last reply text; the empty string means no reply yet, so every wait loop polls
        /// it against "".
        /// </summary>
        private string response;
        // Set by the timer and serial threads while Execute's thread waits on them
        private volatile bool responseTimedOut; // Used to check if a response has Timed Out
        /// <summary>
        /// True while RSCalcMultiWaitResponse waits on the monitor it last sent to; RSMultiCallback
        /// clears it to let the next id go out.
        /// </summary>
        private volatile bool waitForMultiResponse;
        /// <summary>
        /// Replies gathered during the multi-monitor read, joined with '|'.
        /// </summary>
        private string multiresponse = "";

        public Command_RS232()
        {
            name = "rs";
            keyword = "rs";
            description = "RS232 Commands. E.g 'rs power-on monitorId' Will power on the connected monitor. ID = Monitor Id. (* for all)";
            tooltip = "Execute RS232 Commands.";
        }

        // Execute Command
        public override LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            // args[0] is the command name to look up and args[1] the monitor id; anything after
            // that is parameter data. Any exception below, including a missing args entry, ends in
            // the generic "0." failure result and stops the shared timer.
            try
            {
                // Extract the arguments
                string unityCommand = args[0];
                string monitorId = args[1];

                Program.Controller.Log("RS232. Unity-Command = " + unityCommand + ", Monitor Id = " + monitorId, LOG_TYPE.INFO);
                Program.Controller.Log("Args Length = " + args.Length, LOG_TYPE.INFO);

                // Get Params data to format the command
                List<string> parsms = new List<string>();
                string paramsData = "";

                // When args holds exactly two entries, reading args[2] throws and the empty catch
                // skips it; the loop then adds nothing. A literal 'false' in args[2] is blanked,
                // and blank entries are left out of the parameter list.
                if (args.Length > 1)
                {
                    try // To catch servers that fail to send 'false'
                    {
                        args[2] = args[2] != "false" ? args[2] : "";
                    }
                    catch (Exception)
                    {

                    }

                    for (int i = 2; i < args.Length; i++)
                    {
                        if (args[i] != "")
                        {
                            paramsData += args[i];
                            parsms.Add(args[i]);
                        }
                    }
                }

                // The screen builder turns the non-empty parameters into the params data that
                // BuildCommandWithParamsData later merges into the message.
                Program.Controller.SerialManager.GetComController().GetScreenBuilder().BuildParamsData(parsms);
                string pData = Program.Controller.SerialManager.GetComController().GetScreenBuilder().GetParamsData();                

                Program.Controller.Log("paramsData = " + pData, LOG_TYPE.INFO);

                // Get the RS232 Commands from the server

                string data = GetRSCommandsFromDB(Program.Controller.Unit.unitId, WebUtils.buildApiURL(Settings.rscommandsURL).AbsoluteUri);
                List<RSFormat> rsMain = Program.Controller.SerialManager.GetComController().GetScreenBuilder().GetRSData();
                string message = "", op = "";

                // True means a command set was found through the server path.
                // False means the cached file must be used.
                bool commandsLoaded = false;

                // If the DB Info has been downloaded successfully: a reply that is not JSON counts
                // as none, and the cached file is used
                JObject jsonData = null;
                try
                {
                    jsonData = JObject.Parse(data);
                }
                catch (JsonException)
                {
                }
                if (jsonData != null)
                {
                    // The string cast covers both a string and a boolean value: a JSON true casts
                    // to "True", which matches when case is ignored; a missing key gives null and
                    // no match.
                    if (string.Equals((string)jsonData["success"], "true", StringComparison.OrdinalIgnoreCase))
                    {
                        Program.Controller.Log("Get RS232 Commands = true", LOG_TYPE.INFO);

                        // Check if serial is connected
                        SerialManager.SerialStatus status = Program.Controller.SerialManager.CheckSerial();

                        // A status not handled below also leaves commandsLoaded false, so the
                        // cached file is used.
                        switch (status)
                        {
                            // The serial line is disabled: commandsLoaded stays false, so the cached
                            // file is read.
                            case SerialManager.SerialStatus.DISABLED:
                                break;
                            case SerialManager.SerialStatus.CONNECTED:
                                Program.Controller.Log("Serial Status: CONNECTED!", LOG_TYPE.SUCCESS);
                                // The reply is parsed a second time to take its 'rs' part as text
                                // for conversion into the RSFormat list.
                                JObject o = (JObject)JsonConvert.DeserializeObject(data);
                                string rsData = o["rs"].ToString();

                                // Convert the rs data from DB into rsFormat                                
                                RSMain.ConvertDataToRSFormat(rsData, rsMain);
                                // Get the 'message' from the rs formatted data
                                message = RSMain.GetRSValueFromKey(unityCommand, rsMain, "message");
                                // A value of "Full" marks a complete command: the message gets an
                                // "F " tag, which the check after the switch strips off again.
                                string fullorMessageCommand = RSMain.GetRSValueFromKey(unityCommand, rsMain, "FullorMessageCommand");
                                // op is set only on this path, so the multi-monitor read further
                                // down can be reached only when the commands came from the server
                                // with the serial line connected.
                                op = RSMain.GetRSValueFromKey(unityCommand, rsMain, "operation");

                                if(fullorMessageCommand == "Full")
                                {
                                    message = "F " + message;
                                }

                                // Save the data as file for fallback
                                RSMain.WriteDataToFile(RSMain.SerializeJSONToString(rsMain));

                                commandsLoaded = true;
                                break;

                            case SerialManager.SerialStatus.DISCONNECTED:
                                Program.Controller.Log("Serial Status: DISCONNECTED!", LOG_TYPE.ERROR);

                                // Even with a good server reply, a disconnected line takes its
                                // commands from the cached file instead of the downloaded set.
                                string localData = RSMain.GetDataFromFile();
                                rsMain = RSMain.DeserializeJSONString(localData, rsMain);
                                // Get the 'message' from the rs formatted data
                                message = RSMain.GetRSValueFromKey(unityCommand, rsMain, "message");

                                string fullorMessageCommand1 = RSMain.GetRSValueFromKey(unityCommand, rsMain, "FullorMessageCommand");

                                if(fullorMessageCommand1 == "Full")
                                {
                                    message = "F " + message;
                                }

                                commandsLoaded = true;                               
                                break;
                        }
                    }
                }

                // Fallback Mechanism - Use file as a fallback incase DB sends false!
                if (!commandsLoaded)
                {
                    // As above, a cached message marked "Full" is tagged as complete.
                    Program.Controller.Log("Unable to load commands from DB. So trying to use local commands instead!", LOG_TYPE.WARNING);

                    string localData = RSMain.GetDataFromFile();
                    rsMain = RSMain.DeserializeJSONString(localData, rsMain);
                    // Get the 'message' from the rs formatted data (F - Full)
                    message = RSMain.GetRSValueFromKey(unityCommand, rsMain, "message");

                    if (RSMain.GetRSValueFromKey(unityCommand, rsMain, "FullorMessageCommand") == "Full")
                    {
                        message = "F " + message;
                    }
                }

                // Complete commands skip params merging and monitor routing. The tag and all
                // spaces are removed, e.g. "F 01 02" becomes " 01 02" and then "0102", and that
                // string is sent as it is.
                if(message.StartsWith("F"))
                {
                    message = message.Remove(0, 1);
                    message = message.Replace(" ", "");

                    // The previous timer is disposed before a new one is made
                    if (_responseTimer != null)
                    {
                        _responseTimer.Dispose();
                    }

                    // Setup Response Timer
                    Command_RS232._responseTimer = new System.Timers.Timer();
                    // Both fields are reset before the timer starts so that a reply or timeout
                    // left from an earlier call on this instance cannot end this wait at once.
                    this.response = "";
                    this.responseTimedOut = false;

                    // Add the event handler
                    Command_RS232._responseTimer.Elapsed += new ElapsedEventHandler(this.RSResponseTimeOut);
                    Command_RS232._responseTimer.Interval = Command_RS232.ResponseTimeout * 1000;
                    Command_RS232._responseTimer.Start();

                    // RSCallback stores the reply in response while this thread polls for it.
                    bool x = Program.Controller.SerialManager.SendCompleteCommand(message, RSCallback);

                    // Polls once a second. The timer normally ends the wait after 3 seconds; the
                    // counter ends it after 21 sleeps if the timer never fires.
                    int r = 0;
                    while (this.response == "" && !this.responseTimedOut)
                    {
                        if (r > 20)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                        r++;
                    }

                    // Decision making for response timeout
                    if (this.response != "")
                    {
                        result = ("1." + this.response);

                        // Stop the response timer
                        if (Command_RS232._responseTimer != null)
                        {
                            Command_RS232._responseTimer.Stop();
                        }

                        return LOG_TYPE.SUCCESS;
                    }
                    else
                    {
                        result = ("0.Failed to receive response!");
                        return LOG_TYPE.ERROR;
                    }
                }

                // Normal commands get the params data merged in; an empty result falls through to
                // the generic failure result at the end.
                message = Program.Controller.SerialManager.GetComController().GetScreenBuilder().BuildCommandWithParamsData(message, pData);
                Program.Controller.Log("Message: " + message, LOG_TYPE.INFO);

                // Execute the RS232 Command
                if (message != "")
                {
                    // The previous timer is disposed and cleared before a new one is made, because
                    // the static field is shared and the old timer still carries an earlier call's
                    // handler.
                    if (_responseTimer != null)
                    {
                        _responseTimer.Dispose();
                        _responseTimer = null;
                    }

                    // Setup Response Timer
                    Command_RS232._responseTimer = new System.Timers.Timer();
                    this.response = "";
                    this.responseTimedOut = false;

                    // Add the event handler
                    Command_RS232._responseTimer.Elapsed += new ElapsedEventHandler(this.RSResponseTimeOut);
                    Command_RS232._responseTimer.Interval = Command_RS232.ResponseTimeout * 1000;
                    Command_RS232._responseTimer.Start();

                    // "r*" with a Read operation polls the monitors one by one and collects all
                    // their replies; every other id goes out as a single send addressed to that
                    // monitor.
                    if (monitorId == "r*" && op == "Read")
                    {
                        return RSCalcMultiWaitResponse(out result, message);
                    }
                    else
                    {
                        return RSCalcSingleResponse(out result, message, monitorId);
                    }
                }
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to execute RS232 command. Exception: " + e.Message, LOG_TYPE.ERROR);

                // Stop the response timer
                if (Command_RS232._responseTimer != null)
                {
                    Command_RS232._responseTimer.Stop();
                }
            }

            result = "0.Failed to process RS232 command.";
            return LOG_TYPE.ERROR;
        }

        // Standard One Response Calculation
        public LOG_TYPE RSCalcSingleResponse(out string result, string message, string monitorId)
        {
            // SendCommandNew takes the monitor id so the serial side can address the message;
            // RSCallback fills response when the reply comes.
            bool x = Program.Controller.SerialManager.SendCommandNew(message, monitorId, RSCallback);

            // The counter stops the wait after four one-second sleeps (i from 0 to 3) even if the
            // timer never fires; normally the timer ends it near 3 seconds.
            int i = 0;
            while (this.response == "" && !this.responseTimedOut)
            {
                if (i > Command_RS232.ResponseTimeout)
                {
                    break;
                }

                Program.Controller.Log("Waiting for response...", LOG_TYPE.WARNING);
                System.Threading.Thread.Sleep(1000);
                i++;
            }

            // Decision making for response timeout
            if (this.response != "")
            {
                result = ("1." + this.response);

                // Stop the response timer
                if (Command_RS232._responseTimer != null)
                {
                    Command_RS232._responseTimer.Stop();
                }

                return LOG_TYPE.SUCCESS;
            }
            else
            {
                result = ("0.Failed to receive response!");
                return LOG_TYPE.ERROR;
            }
        }

        // Serial Read only - Multi Response
        public LOG_TYPE RSCalcMultiWaitResponse(out string result, string message)
        {
            Program.Controller.Log("Sending Command to Multiple Monitors! (Read)", LOG_TYPE.INFO);
            // Monitor ids 1 to 9 are polled, because start runs from 1 while it is below 10.
            int max = 10;
            int start = 1;
            multiresponse = "";

            this.responseTimedOut = false;
            this.waitForMultiResponse = false;

            // Spins without sleeping. The next id is sent only once the previous reply has cleared
            // waitForMultiResponse or the timer has marked a timeout, so a silent monitor costs
            // about 3 seconds.
            while (start < max)
            {
                if (!this.waitForMultiResponse || this.responseTimedOut)
                {
                    bool x = Program.Controller.SerialManager.SendCommandNew(message, Convert.ToString(start), RSMultiCallback);
                    Program.Controller.Log("Command Sent for MonitorId: " + start, LOG_TYPE.INFO);

                    this.responseTimedOut = false;
                    // Stop then Start restarts the 3-second countdown for each monitor; this
                    // relies on Execute having created and started the shared timer before calling
                    // here.
                    _responseTimer.Stop();
                    _responseTimer.Start();

                    start++;
                    this.waitForMultiResponse = true;
                }
            }

            bool responsesReceived = false;
            // Check when we get all the response a/c to Monitor Ids setup on computer.
            while (!responsesReceived && !this.responseTimedOut)
            {
                if (!this.waitForMultiResponse)
                {
                    responsesReceived = true;
                }
            }

            // Example: replies "A" from monitor 1 and "B" from monitor 3, with monitor 2 silent,
            // give "1.A|B"; this code adds no monitor ids to the joined text.
            _responseTimer.Stop();
            // No monitor replied
            if (multiresponse == "")
            {
                result = ("0.Failed to receive response!");
                return LOG_TYPE.ERROR;
            }
            result = ("1." + multiresponse);
            return LOG_TYPE.SUCCESS;
        }

        //  Get RS232 Commands from DB
        public static string GetRSCommandsFromDB(int unitId, string rscommandsURL)
        {
            // Posts unitID as form data; any exception leaves the empty string, which Execute
            // treats as no usable reply.
            string data = "";

            try
            {
                NameValueCollection queryStringCollection;
                queryStringCollection = new NameValueCollection();
                queryStringCollection.Add("unitID", Convert.ToString(unitId));
                data = WebUtils.postForResponse(new Uri(rscommandsURL), queryStringCollection, false, 0);
            }
            catch (Exception)
            {

            }

            return data;
        }

        // Response from the rs232 command
        public void RSCallback(CommandBuilder.CommandResponse response)
        {
            try
            {
                Program.Controller.Log("RS232 Response = " + response.data, LOG_TYPE.INFO);
                // Setting a non-empty string here is what ends the polling in Execute or
                // RSCalcSingleResponse.
                this.response = response.data;
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to get a response. Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        public void RSMultiCallback(CommandBuilder.CommandResponse response)
        {
            try
            {
                // Also sets response, though the multi-wait loops look only at
                // waitForMultiResponse and responseTimedOut.
                this.response = response.data;

                // A '|' goes between replies only, so a single reply stays bare.
                if (this.multiresponse != "")
                {
                    this.multiresponse += "|";
                }

                this.multiresponse += response.data;
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to get a multi-response. Exception: " + e.Message, LOG_TYPE.ERROR);
            }

            // Cleared outside the try so the polling loop moves on even if reading or logging the
            // reply throws.
            waitForMultiResponse = false;
        }

        private void RSResponseTimeOut(object sender, ElapsedEventArgs e)
        {
            try
            {
                Program.Controller.Log("RS232. Unable to receive response due to timeout", LOG_TYPE.ERROR);
                // Runs on a thread-pool thread when the interval passes. Stopping the timer makes
                // it fire once per start; RSCalcMultiWaitResponse restarts it for each monitor.
                this.responseTimedOut = true;
                _responseTimer.Stop();
            }
            catch (Exception ex)
            {
                Program.Controller.Log("RS232. ResponseTimedOut Exception: " + ex.Message, LOG_TYPE.ERROR);
            }
        }
    }
}
