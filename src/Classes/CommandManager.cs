using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Unity.Commands;
using Unity_Common_Lib;

namespace Unity.Classes
{
    /// <summary>
    /// Holds one instance of every command in the program and runs them by keyword. Service
    /// requests wait until no command is running.
    /// </summary>
    public class CommandManager
    {
        private readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();
        private readonly Dictionary<Type, Command> commandsByType = new Dictionary<Type, Command>();
        private readonly List<ServiceRequest> serviceRequests = new List<ServiceRequest>();
        private readonly object runningLock = new object();
        private int runningCommands;

        public CommandManager()
        {
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract))
            {
                Command command = (Command)Activator.CreateInstance(type);
                commands[command.Keyword] = command;
                commandsByType[type] = command;
            }
        }

        public string GetCommandKeyword(Type type)
        {
            return commandsByType[type].Keyword;
        }

        public string GetCommandHelp()
        {
            return string.Join("\n", commands.Values.OrderBy(c => c.Keyword).Select(c => c.Description));
        }

        /// <summary>
        /// Runs the command line on its own thread and hands the outcome to the callback.
        /// </summary>
        public void ExecuteCommand(string commandLine, CommandCompleteDelegate callback)
        {
            CommandStarted();
            Thread thread = new Thread(() =>
            {
                try
                {
                    string result;
                    LOG_TYPE type;
                    bool success = Run(commandLine, out result, out type);
                    if (callback != null)
                    {
                        callback(success, result, type);
                    }
                }
                finally
                {
                    CommandFinished();
                }
            });
            thread.Name = "Command: " + commandLine;
            thread.IsBackground = true;
            thread.Start();
        }

        public bool ExecuteBlockingCommand(string commandLine, out string result, out LOG_TYPE type)
        {
            CommandStarted();
            try
            {
                return Run(commandLine, out result, out type);
            }
            finally
            {
                CommandFinished();
            }
        }

        /// <summary>
        /// Queues the request; it is carried out as soon as no command is running.
        /// </summary>
        public bool QueueServiceRequest(ServiceRequest request)
        {
            lock (runningLock)
            {
                serviceRequests.Add(request);
            }
            CommandStarted();
            CommandFinished();
            return true;
        }

        private bool Run(string commandLine, out string result, out LOG_TYPE type)
        {
            string[] parts = (commandLine ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Command command;
            if (parts.Length == 0 || !commands.TryGetValue(parts[0], out command))
            {
                result = "Unknown command: " + commandLine;
                type = LOG_TYPE.ERROR;
                return false;
            }
            try
            {
                type = command.Execute(parts.Skip(1).ToArray(), out result, "");
                return true;
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                result = command.Name + " failed: " + e.Message;
                type = LOG_TYPE.ERROR;
                return false;
            }
        }

        private void CommandStarted()
        {
            lock (runningLock)
            {
                runningCommands++;
            }
        }

        private void CommandFinished()
        {
            ServiceRequest[] due;
            lock (runningLock)
            {
                runningCommands--;
                if (runningCommands > 0 || serviceRequests.Count == 0)
                {
                    return;
                }
                due = serviceRequests.ToArray();
                serviceRequests.Clear();
            }
            foreach (ServiceRequest request in due)
            {
                CarryOut(request);
            }
        }

        private void CarryOut(ServiceRequest request)
        {
            Program.Controller.Log("Carrying out service request: " + request, LOG_TYPE.WARNING);
            switch (request)
            {
                case ServiceRequest.EXIT:
                    Program.DisableWatchdog();
                    ExitApplication();
                    break;
                case ServiceRequest.RESTART:
                    Program.Controller.Dispose(true);
                    Process.Start(Application.ExecutablePath, string.Join(" ", Environment.GetCommandLineArgs().Skip(1)));
                    ExitApplication();
                    break;
                case ServiceRequest.SYS_RESTART:
                    Process.Start("shutdown", "/r /t 0");
                    break;
                case ServiceRequest.SYS_SHUTDOWN:
                    Process.Start("shutdown", "/s /t 0");
                    break;
            }
        }

        private static void ExitApplication()
        {
            Form form = Program.Controller.MainForm;
            if (form.IsHandleCreated)
            {
                form.BeginInvoke((MethodInvoker)Application.Exit);
            }
            else
            {
                Application.Exit();
            }
        }
    }
}
