using System;
using System.IO;
using System.Text;
using System.Net;
using System.Reflection;
using System.Net.Configuration;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Management;
using System.Net.Sockets;
using System.Threading;
using Unity_Common_Lib;
using Unity.Classes;
using Unity.Config;
using Newtonsoft.Json;
using Unity.Classes.Components;
using Unity.Commands;

/*WebUtils is a static object which contains functions to manipulate HTTP connections and include 
 * multipart file upload functionality.
 */
namespace Unity.Classes
{
    public static class WebUtils
    {
        //delegate
        public delegate void DownloadCallbackEventHandler(object param, bool success);

        private static DownloadCallbackEventHandler myDownloadCallback;
        public static event DownloadCallbackEventHandler DownloadCallback
        {
            add
            {
                DownloadCallbackEventHandler prevHandler;
                DownloadCallbackEventHandler newHandler;

                // Lock-free add. If another thread changed the field between the read and the
                // swap, CompareExchange returns a different value, and the combine is retried on
                // the fresh value.
                do
                {
                    prevHandler = myDownloadCallback;
                    newHandler = (DownloadCallbackEventHandler)Delegate.Combine(prevHandler, value);

                } while (Interlocked.CompareExchange(ref myDownloadCallback, newHandler, prevHandler) != prevHandler);
            }
            remove
            {
                DownloadCallbackEventHandler prevHandler;
                DownloadCallbackEventHandler newHandler;

                // Same retry loop as add, so concurrent removes never lose an update.
                do
                {
                    prevHandler = myDownloadCallback;
                    newHandler = (DownloadCallbackEventHandler)Delegate.Remove(prevHandler, value);

                } while (Interlocked.CompareExchange(ref myDownloadCallback, newHandler, prevHandler) != prevHandler);
            }
        }//DownloadCallback


        #region URL Management
        /// <summary>
        /// Plain concatenation, so each settings part must carry its own slashes. A result that is
        /// not an absolute URI makes the Uri constructor throw.
        /// </summary>
        public static Uri buildApiURL(String endpoint)
        {
            Uri returnUri = null;
            returnUri = new Uri(Settings.webServerRoot + Settings.webServerAPI + Settings.apiPath + endpoint);

            return returnUri;
        }//buildApiURL

        /// <summary>
        /// Uses the second root and API settings, but the same apiPath as buildApiURL.
        /// </summary>
        public static Uri buildApiURL2(String endpoint)
        {
            Uri returnUri = null;
            returnUri = new Uri(Settings.webServerRoot2 + Settings.webServerAPI2 + Settings.apiPath + endpoint);

            return returnUri;
        }//buildApiURL2

        public static Uri PluginURL
        {
            get
            {
                // Built from ComponentManager's root rather than Settings, and a new Uri is
                // created on every read.
                return new Uri(ComponentManager.webServerRoot + Settings.pluginPath);
            }
        }//PluginURL

        #endregion

        #region POST and Response GET
        //We don't care about the response to a POST call... we just want to update. ACKing the call isn't needed
        public static Boolean post(Uri URI, NameValueCollection data)
        {
            // Any failure is logged and reported as false. The response body is discarded.
            try
            {
                using (var client = new WebClient())
                {
                    client.UploadValues(URI, data);
                }

                return true;
            }
            catch (Exception ex)
            {
                UnityController.ExceptionToConsole(ex);
                return false;
            }
        }//post

        /* We do care about the response to a POST or GET call with data. This function even handles dataless calls 
         * (performs a GET with no parameters)
        */
        public static String postForResponse(Uri URI, NameValueCollection data, Boolean noRetry = false, int count = 0)
        {
            String serverResponse = "";

            try
            {
                // A null collection switches to a plain GET through WebClient. An empty collection
                // still posts, with an empty body.
                if (data != null)
                {
                    String postData = "";

                    for (int i = 0, j = 0; i < data.Count; i++) //until proved otherwise, keys and values will have the same integer index
                    {
                        String key = data.GetKey(i);
                        // NameValueCollection keeps one entry per key, so a key added twice yields
                        // both values joined by a comma, e.g. "x,y".
                        String value = data[key];

                        if (j > 0)
                        {
                            postData += "&";
                        }
                        // Form encoding: EscapeDataString turns a space into %20, which is swapped
                        // for "+", so "a b" becomes "a+b". A null key or value makes
                        // EscapeDataString throw, and that goes to the catch below.
                        postData = postData + Uri.EscapeDataString(key).Replace("%20", "+") + "=" + Uri.EscapeDataString(value).Replace("%20", "+");
                        j++;
                    }//for

                    //reference http://msdn.microsoft.com/en-us/library/debx8sh9.aspx
                    Byte[] dataStream = Encoding.UTF8.GetBytes(postData); //convert our original Key/Value parameter pairs to bytes to setup request headers

                    //build our request
                    WebRequest server_Request = WebRequest.Create(URI.AbsoluteUri); //create request pointing to URL of the server
                    server_Request.Credentials = CredentialCache.DefaultCredentials; //use default credentails the account runs at

                    //these two lines are pretty important to have (probably)... I was having issues with PHP file not receiving $_POST                           
                    ((HttpWebRequest)server_Request).UserAgent = ".NET Framework Example Client";
                    server_Request.Method = "POST"; //specify POST... we may not need this parameter... get is default...
                    // Must equal the number of bytes written below, or the request fails.
                    server_Request.ContentLength = dataStream.Length; //this places 'Content-Length: [length]' in the request header... backend can use to verify this matches or returns 411
                    server_Request.ContentType = "application/x-www-form-urlencoded";

                    ((HttpWebRequest)server_Request).KeepAlive = false; 
                    ((HttpWebRequest)server_Request).ProtocolVersion = HttpVersion.Version10;

                    //pump our request over
                    using (Stream myRequestStream = server_Request.GetRequestStream())
                    {
                        myRequestStream.Write(dataStream, 0, dataStream.Length);
                    }

                    //build our response; the usings close our various streams, on error too
                    using (WebResponse serverResponseHeader = server_Request.GetResponse())
                    using (Stream myResponseStream = serverResponseHeader.GetResponseStream())
                    //pump our response into a file stream > string
                    using (StreamReader serverResponseDataStreamReader = new StreamReader(myResponseStream))
                    {
                        //obtain our response data
                        serverResponse = serverResponseDataStreamReader.ReadToEnd();
                    }
                }
                else //we're doing a GET with no params
                {
                    //reference http://msdn.microsoft.com/en-us/library/system.net.webclient.downloaddata.aspx
                    // Sends a read request and block until the response is received.
                    using (WebClient myWebClient = new WebClient())
                    {
                        //"reads" the data from the URL specified.
                        byte[] responseArray = myWebClient.DownloadData(URI);

                        // WebClient.Encoding is the system default code page unless set, while the
                        // POST branch reads through StreamReader with UTF-8.
                        serverResponse = myWebClient.Encoding.GetString(responseArray);
                    }
                }
            }
            catch (Exception ex)
            {
                // At most one retry, because the nested call passes noRetry true. After the final
                // failure the exception is logged and an empty string is returned, which callers
                // cannot tell apart from an empty body.
                if (!noRetry && count < 1)
                {
                    count++;
                    return postForResponse(URI, data, true, count);
                }

                UnityController.ExceptionToConsole(ex);
            }//try/catch

            return serverResponse;
        }//postForResponse

        #endregion

        #region Connection Related Functionality

        //reference: http://msdn.microsoft.com/en-us/library/system.net.configuration.httpwebrequestelement.useunsafeheaderparsing.aspx
        public static Boolean SetAllowUnsafeHeaderParsing20()
        {
            //Get the assembly that contains the internal class
            Assembly aNetAssembly = Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));

            // Sets the private useUnsafeHeaderParsing flag on the static settings section through
            // reflection. This changes header parsing for every HttpWebRequest in the process. It
            // returns false, with the setting unchanged, if the assembly, type, instance or field
            // is not found.
            if (aNetAssembly != null)
            {
                //Use the assembly in order to get the internal type for the internal class
                Type aSettingsType = aNetAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");

                if (aSettingsType != null)
                {
                    //Use the internal static property to get an instance of the internal settings class.
                    //If the static instance isn't created allready the property will create it for us.
                    object anInstance = aSettingsType.InvokeMember("Section",
                                                                    BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { });

                    if (anInstance != null)
                    {
                        //Locate the private bool field that tells the framework if unsafe header parsing is allowed
                        FieldInfo aUseUnsafeHeaderParsing = aSettingsType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (aUseUnsafeHeaderParsing != null)
                        {
                            aUseUnsafeHeaderParsing.SetValue(anInstance, true);
                            return true;
                        }//if false unable to find propert

                        return false; //unable to find any property
                    }//if isn't null

                    return false; //section is null
                }//if isn't null

                return false; //type is null
            }//if isn't null

            return false; //assembly is null

        }//SetAllowUnsafeHeaderParsing20 

        /// <summary>
        /// Returns true as soon as the test page opens. Any failure, including a timeout or a DNS
        /// error, is logged and reported as false.
        /// </summary>
        public static Boolean CheckInternetConnection()
        {
            //Reference: http://stackoverflow.com/questions/2031824/what-is-the-best-way-to-check-for-internet-connectivity-using-net
            try
            {
                using (var client = new WebClient())
                {
                    using (var stream = client.OpenRead(Settings.internetCheckURL))
                    {
                        return true;
                    }//using
                }//using
            }//try
            catch (Exception)
            {
                Program.Controller.Log("No Internet Connection!", LOG_TYPE.ERROR);
            }//catch

            return false;
        }//CheckInternetConnection

        /// <summary>
        /// Posts the fields in nvc and then the file as multipart/form-data, and returns the
        /// response body or an error string.
        /// </summary>
        public static String HttpUploadFile(Uri url, String file, String paramName, String contentType, NameValueCollection nvc, int counter = 0)
        {
            WebResponse response = null;

            //reference: http://stackoverflow.com/questions/566462/upload-files-with-httpwebrequest-multipart-form-data
            HttpWebRequest webRequest = null;
            Stream requestStream = null;
            FileStream fileStream = null;

            string errorResult = "Unknown Error";

            try
            {
                // The boundary comes from the current tick count in hex, so it changes per call.
                // It must not occur inside the field values or the file bytes.
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                
                // Each part opens with CRLF, "--", the boundary and CRLF. The CRLF before the
                // first part falls into the multipart preamble, which parsers ignore.
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

                webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                webRequest.Method = "POST";
                webRequest.KeepAlive = true;
                // 30000 ms, that is 30 seconds, for getting the request stream and the response.
                webRequest.Timeout = 30000;

                webRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                webRequest.ProtocolVersion = HttpVersion.Version10;

                using (requestStream = webRequest.GetRequestStream())
                {
                    string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

                    //add all key/values in our name/values collection - specified by the user
                    foreach (string key in nvc.Keys)
                    {
                        requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                        string formitem = string.Format(formdataTemplate, key, nvc[key]);
                        byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                        requestStream.Write(formitembytes, 0, formitembytes.Length);
                    }
                    // One more boundary opens the file part, which always follows the form fields.
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                    string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";

                    //add the file under the field name given by paramName
                    string header = string.Format(headerTemplate, paramName, file, contentType);
                    byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                    requestStream.Write(headerbytes, 0, headerbytes.Length);

                    using (fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        byte[] buffer = new byte[4096];
                        int bytesRead = 0;
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            requestStream.Write(buffer, 0, bytesRead);
                        }//while
                    }//using

                    // The closing boundary carries two trailing dashes and ends the whole body.
                    byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                    requestStream.Write(trailer, 0, trailer.Length);
                }//using

                response = webRequest.GetResponse();
                Stream responseStream = response.GetResponseStream();
                using (StreamReader sr = new StreamReader(responseStream))
                {
                    errorResult = sr.ReadToEnd();
                }//using
                
                return errorResult;
            }//try
            catch (Exception ex)
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }//if

                // One retry only, since the nested call runs with counter 1. The final failure
                // returns "Error: " plus the message instead of throwing. Success returns the
                // server's body, so callers tell the two apart by that prefix.
                if (counter < 1)
                {
                    counter++;
                    return HttpUploadFile(url, file, paramName, contentType, nvc, counter);
                }

                UnityController.ExceptionToConsole(ex);

                errorResult = "Error: " + ex.Message;
                
                return errorResult;

            }//catch
            finally
            {
                webRequest = null;
            }//finally
        }//HttpUploadFile

        #endregion


        #region Request Processors and Methods

        /// <summary>
        /// Sends the trigger XML to the first address in ip only, and the rest of the array is not
        /// used. An empty array throws, and connect or write errors are not caught, so they reach
        /// the caller, once the client is closed.
        /// </summary>
        public static void wellefenTrigger(String triggerCode, int port, String[] ip)
        {
            using (TcpClient client = new TcpClient())
            {
                //We can send a trigger right after this connection gets established... no need to intercept the welcome message
                String triggerXML = "<?xml version=\"1.0\" standalone=\"yes\"?><TriggerCampaign><Header>RCT</Header><Trigger>" + triggerCode + "</Trigger></TriggerCampaign>";

                client.Connect(ip[0].Trim(), port);

                NetworkStream stream = client.GetStream();
                System.Text.ASCIIEncoding encoder = new System.Text.ASCIIEncoding();
                // ASCII encoding turns any non-ASCII character in triggerCode into '?'.
                var buffer = encoder.GetBytes(triggerXML);

                stream.Write(buffer, 0, buffer.Length);

                stream.Close();
            }
        }//wellefenTrigger

        //this function is from StackOverflow
        public static Boolean DoesFileExistsOnServer(String urlPath)
        {
            //quicker to just see if the file exists or not
            HttpWebResponse response = null;
            try
            {
                Program.Controller.Log("Server Path Check: " + urlPath, LOG_TYPE.LOW);

                var request = (HttpWebRequest)WebRequest.Create(urlPath);
                // HEAD asks only for headers, so the file body is not transferred.
                request.Method = "HEAD";
                
                // GetResponse throws WebException for 404 and other error statuses, so any of them
                // yields false. An invalid URL makes Create throw a different exception, which is
                // not caught here.
                response = (HttpWebResponse)request.GetResponse();
                
                return true;
            }
            catch (WebException)
            {
                Program.Controller.Log("Server Path/File does not exists! Server URL invalid!", LOG_TYPE.ERROR);

                //do nothing... file or path doesn't exist... return false below
                return false;
            }//catch
            finally
            {
                if (response != null)
                {
                    response.Close();
                }//if
            }//finally
        }//DoesFileExistsOnServer

        public static void DownloadFile(String remotePath, String destinationDirectory = "", DownloadCallbackEventHandler callbackHandler = null, String[] otherParams = null, Boolean component = true)
        {
            try
            {
                Program.Controller.Log("Remote Path: " + remotePath, LOG_TYPE.MEDIUM);

                // The handler travels with its own download, so a second download cannot take
                // over the first one's: for component calls through DownloadCompleted, which also
                // tells DownloadCallback's subscribers; otherwise in the UserState list.

                String remoteUrl = remotePath;
                String downloadPath = "";

                //if directory doesnt exist. create it: the folder models components downloads to by default
                if (!Directory.Exists(Command_DownloadFile.DOWNLOAD_STORE_PATH))
                {
                    Directory.CreateDirectory(Command_DownloadFile.DOWNLOAD_STORE_PATH);
                }//if

                //default path - if destinationDirectory is not produced
                String defaultPath = Command_DownloadFile.DOWNLOAD_STORE_PATH + Path.DirectorySeparatorChar + Path.GetFileName(remotePath);

                if (destinationDirectory != "")
                {
                    // destinationDirectory is joined without a separator, so it must end with one:
                    // "D:\dl\" plus "a.bin" gives "D:\dl\a.bin".
                    downloadPath = destinationDirectory + Path.GetFileName(remotePath);
                }
                else
                {
                    downloadPath = defaultPath;
                }

                DateTime timestamp = DateTime.Now;
                String timestampString = Common.GetTimestamp(timestamp);
                // The file is downloaded under a timestamped ".tmp" name, and the final name is
                // only written by the rename after a successful download.
                downloadPath = downloadPath + "_" + timestampString + ".tmp";

                List<String> argsList = new List<String>();
                argsList.Add(Path.GetFileName(remotePath));
                if (otherParams != null)
                {
                    for (int i = 0; i < otherParams.Length; i++)
                    {
                        argsList.Add(otherParams[i]);
                    }//for
                }//if

                // The temp path must stay the last element, because DownloadCompleted reads
                // arg[arg.Count - 1] to find it. The file name comes first, and any otherParams
                // sit between the two.
                argsList.Add(downloadPath);

                // The non-component handler reads index 0 as the callback and the last index as
                // the temp path, so this order must not change.
                List<Object> argsList2 = new List<Object>();
                if (!component)
                {
                    argsList2.Add(callbackHandler);
                    argsList2.Add(downloadPath);
                }//if

                // When the check fails, nothing is downloaded and no callback is ever invoked.
                if (CheckInternetConnection())
                {
                    using (var client = new WebClient())
                    {
                        if (component)
                        {
                            client.DownloadFileCompleted += (sender, e) => DownloadCompleted(sender, e, callbackHandler);

                            // This call returns at once. Completion runs later in
                            // DownloadCompleted, which also disposes the client it receives as
                            // sender.
                            client.DownloadFileAsync(new Uri(remoteUrl), downloadPath, argsList); //argsList is what will be passed to the handler 
                        }
                        else
                        {
                            client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompletedNoComp);

                            client.DownloadFileAsync(new Uri(remoteUrl), downloadPath, argsList2); //argsList2 is what will be passed to the handler 
                        }//if
                    }//using
                }//if
            }//try

            catch (Exception ex)
            {
                Program.Controller.Log("Error downloading File. ERR: " + ex.Message, LOG_TYPE.ERROR);
            }//catch

        }//DownloadFile

        public static void DownloadCompleted(object sender, AsyncCompletedEventArgs e, DownloadCallbackEventHandler downloadCallback = null)
        {
            //deal with arguements and sender so that the client can be disposed

            WebClient client = (WebClient)sender;
            object data = e.UserState;
            // This download's own handler, then DownloadCallback's subscribers
            DownloadCallbackEventHandler callback = (DownloadCallbackEventHandler)Delegate.Combine(downloadCallback, myDownloadCallback);

            try
            {
                if (client != null)
                {
                    // The sender is the WebClient that ran the transfer. It is disposed here once
                    // the transfer has ended.
                    client.Dispose();
                }//if

                data = e.UserState;

                if (!e.Cancelled && e.Error == null)
                {
                    Program.Controller.Log("Successfully Downloaded File!", LOG_TYPE.SUCCESS);

                    // With no callback set, a successful download keeps its timestamped ".tmp"
                    // name and is never renamed.
                    if (callback != null)
                    {
                        //renaming the file
                        List<String> arg = (List<String>)data;
                        //get the value of the last param of the UserState object (our absPath)
                        String tmpPath = arg[arg.Count - 1];

                        // The temp path was built as target + "_" + timestamp + ".tmp", so cutting
                        // at the last underscore gives back the target name: "a.bin_<stamp>.tmp"
                        // becomes "a.bin". This holds only while the timestamp text itself has no
                        // underscore.
                        int indexToken = tmpPath.LastIndexOf("_");
                        String absolutePath = tmpPath.Substring(0, indexToken);

                        // The old target is deleted first because File.Move throws when the
                        // destination exists. If the delete fails, the move throws too, and the
                        // outer catch removes the temp file without invoking the callback.
                        if (File.Exists(absolutePath))
                        {
                            try
                            {
                                File.Delete(absolutePath);
                            }//try
                            catch (Exception ex)
                            {
                                Program.Controller.Log("Unable to Delete File: " + absolutePath + ". ERR: " + ex.Message + ". So, unable to rename downloaded file!", LOG_TYPE.ERROR);
                            }//catch
                        }//if

                        File.Move(tmpPath, absolutePath);

                        Program.Controller.Log("File Path Renamed To: " + absolutePath, LOG_TYPE.LOW);

                        callback.Invoke(data, true);
                    }//if
                }//if

                else if (e.Error != null)
                {
                    Program.Controller.Log("Error Downloading File: " + e.Error.Message, LOG_TYPE.ERROR);

                    //delete any temporary files created and not cleaned up
                    try
                    {
                        // Removes the partial temp file. A failed delete is only logged.
                        List<String> arg = (List<String>)data;
                        String tmpPath = arg[arg.Count - 1];

                        File.Delete(tmpPath);
                    }//try
                    catch (Exception ex)
                    {
                        Program.Controller.Log("Err Downloading File. Unable to Delete File: " + ex.Message + ".", LOG_TYPE.ERROR);
                    }//catch

                    if (callback != null)
                    {
                        callback.Invoke(data, false);
                    }//if
                }//else if

                else
                {
                    Program.Controller.Log("Cancelled Downloading File!", LOG_TYPE.MEDIUM);

                    //delete any temporary files created and not cleaned up
                    try
                    {
                        List<String> arg = (List<String>)data;
                        String tmpPath = arg[arg.Count - 1];

                        File.Delete(tmpPath);
                    }//try
                    catch (Exception)
                    {

                    }//catch

                    if (callback != null)
                    {
                        callback.Invoke(data, false);
                    }//if
                }//if

            }//try
            catch (Exception ex)
            {
                // Any exception above ends here, including a failed cast or move. The temp file is
                // removed and the callback is not invoked.
                Program.Controller.Log("WebUtils. DownloadCompleted! ERR: " + ex.Message, LOG_TYPE.ERROR);

                try
                {
                    List<String> arg = (List<String>)data;
                    String tmpPath = arg[arg.Count - 1];

                    File.Delete(tmpPath);
                }//try
                catch (Exception)
                {

                }//catch

            }//catch

        }//DownloadCompleted

        public static void DownloadCompletedNoComp(object sender, AsyncCompletedEventArgs e)
        {
            //deal with arguements and sender so that the client can be disposed
            WebClient client = (WebClient)sender;

            //component argument was false - that means that the download file was not sent from a component, but rather a plugin, 
            //expecting a small response, without a file retrieval... in this case, we need to handle the callback a little differently: below
            try
            {
                object data = e.UserState;

                // UserState must be the argsList2 built by DownloadFile with component false. Any
                // other shape throws and is logged by the outer catch.
                List<Object> arg2 = (List<Object>)data;

                DownloadCallbackEventHandler callbackHandler = (DownloadCallbackEventHandler)arg2[0];

                try
                {
                    if (client != null)
                    {
                        client.Dispose();
                    }//if

                    data = e.UserState;

                    if (!e.Cancelled && e.Error == null)
                    {
                        Program.Controller.Log("Successfully Downloaded File - No Component!", LOG_TYPE.SUCCESS);

                        // With a null callback, a successful download is left under its ".tmp"
                        // name.
                        if (callbackHandler != null)
                        {
                            //renaming the file
                            //get the value of the last param of the UserState object (our absPath)
                            String tmpPath = (String)arg2[arg2.Count - 1];

                            // Same suffix cut as in DownloadCompleted: "a.bin_<stamp>.tmp" becomes
                            // "a.bin".
                            int indexToken = tmpPath.LastIndexOf("_");
                            String absolutePath = tmpPath.Substring(0, indexToken);

                            if (File.Exists(absolutePath))
                            {
                                try
                                {
                                    File.Delete(absolutePath);
                                }//try
                                catch (Exception ex)
                                {
                                    Program.Controller.Log("Unable to Delete File: " + absolutePath + ". ERR: " + ex.Message + ". So, unable to rename downloaded file!", LOG_TYPE.ERROR);
                                }//catch
                            }//if

                            File.Move(tmpPath, absolutePath);

                            Program.Controller.Log("File Path Renamed To: " + absolutePath, LOG_TYPE.LOW);

                            callbackHandler.Invoke(data, true);
                        }//if
                    }//if

                    else if (e.Error != null)
                    {
                        Program.Controller.Log("Error Downloading File: " + e.Error.Message, LOG_TYPE.ERROR);

                        //delete any temporary files created and not cleaned up
                        try
                        {
                            String tmpPath = (String)arg2[arg2.Count - 1];
                            File.Delete(tmpPath);
                        }//try
                        catch (Exception ex)
                        {
                            Program.Controller.Log("Err Downloading File. Unable to Delete File: " + ex.Message + ".", LOG_TYPE.ERROR);
                        }//catch

                        if (callbackHandler != null)
                        {
                            callbackHandler.Invoke(data, false);
                        }//if
                    }//else if

                    else
                    {
                        Program.Controller.Log("Cancelled Downloading File!", LOG_TYPE.MEDIUM);

                        //delete any temporary files created and not cleaned up
                        try
                        {
                            String tmpPath = (String)arg2[arg2.Count - 1];

                            File.Delete(tmpPath);
                        }//try
                        catch (Exception)
                        {

                        }//catch

                        if (callbackHandler != null)
                        {
                            callbackHandler.Invoke(data, false);
                        }//if
                    }//if

                }//try
                catch (Exception ex)
                {
                    Program.Controller.Log("WebUtils. DownloadCompleted! ERR: " + ex.Message, LOG_TYPE.ERROR);

                    try
                    {
                        String tmpPath = (String)arg2[arg2.Count - 1];

                        File.Delete(tmpPath);
                    }//try
                    catch (Exception)
                    {

                    }//catch

                    //if callbackhandler is not null that means this call was the plugins because the normal 
                    //callback handler would be formed by the download component
                    try
                    {
                        // Unlike DownloadCompleted, this path still reports failure to the
                        // callback. The try absorbs a null callback or an exception the callback
                        // throws.
                        callbackHandler.Invoke(data, false);

                    }//try
                    catch (Exception)
                    {

                    }//catch

                }//catch
            }//try
            catch (Exception ex)
            {
                Program.Controller.Log("DownloadCompletedNoComp ERR: " + ex.Message, LOG_TYPE.ERROR);
            }//catch

        }//DownloadCompletedNoComp

        #endregion
    }//WebUtils
}//namespace
