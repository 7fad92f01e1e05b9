// Stand-in for the backend server and its diagnostics service, which are not in the repository: a
// plain in-memory backend in this process. It issues one session token at login and refuses any
// other, keeps what it is sent, logs its own actions and reads its figures from this process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.VisualBasic.Devices;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Core.DiagnosticsManagement;

namespace NeocronSuite.Core.Services
{
    public static class NeocronBackend
    {
        private static string _token = string.Empty;

        public static DiagnosticsManagementService DiagnosticsManagement { get; } = new DiagnosticsManagementService();

        /// <summary>
        /// Issues a new token, which replaces the one before it.
        /// </summary>
        public static string Login(string userName)
        {
            _token = Guid.NewGuid().ToString("N");
            return _token;
        }

        public static void Logout()
        {
            _token = string.Empty;
        }

        public static bool IsValidToken(string token)
        {
            return _token.Length > 0 && token == _token;
        }
    }

    /// <summary>
    /// The backend's diagnostics calls. What goes in and out is copied, as it would be on the wire.
    /// </summary>
    public class DiagnosticsManagementService
    {
        private const string Refused = "The session token is not valid.";

        private readonly object _lock = new object();
        private readonly List<SystemLog> _systemLogs = new List<SystemLog>();
        private readonly Guid _serviceInstanceIdentifier = Guid.NewGuid();
        private BackendSettingsResult _settings = new BackendSettingsResult
        {
            GeneralBackendSettings = new GeneralBackendSettings { ServerName = "Backend", MaxConnections = 100 },
            VirtualFileSystemSettings = new VirtualFileSystemSettings { RootPath = "vfs", CacheSizeInMegaBytes = 64 },
            WebServiceSettings = new WebServiceSettings { BaseAddress = "http://localhost:8080/", TimeoutInSeconds = 30 }
        };
        private List<ServerConfiguration> _serverConfigurations = new List<ServerConfiguration>();
        private TimeSpan _lastProcessorTime;
        private DateTime _lastSampleTime = DateTime.UtcNow;

        public void AddSystemLog(SystemLog log)
        {
            lock (_lock)
                _systemLogs.Add(log);
        }

        /// <summary>
        /// The backend's own Info line for what it was asked to do.
        /// </summary>
        private void LogAction(string message)
        {
            AddSystemLog(new SystemLog { TimeStamp = DateTime.Now, Context = "Diagnostics", Type = SystemLogEnums.Info, Message = message });
        }

        public BackendSettingsResult GetSettings(string token)
        {
            if (!NeocronBackend.IsValidToken(token))
                return new BackendSettingsResult { ExceptionMessage = Refused };
            var result = Copy(_settings);
            result.RequestSucceeded = true;
            return result;
        }

        public RequestResult SetSettings(string token, BackendSettingsResult settings)
        {
            return Act(token, "Settings persisted.", () => _settings = Copy(settings));
        }

        public RequestResult ReloadBackend(string token)
        {
            return Act(token, "Backend reloaded.", () => { });
        }

        public RequestResult ShutdownBackend(string token)
        {
            return Act(token, "Backend shut down.", () => { });
        }

        public ServerConfigurationsResult GetServerConfigurations(string token)
        {
            if (!NeocronBackend.IsValidToken(token))
                return new ServerConfigurationsResult { ExceptionMessage = Refused };
            return new ServerConfigurationsResult { RequestSucceeded = true, ServerConfigurations = Copy(_serverConfigurations) };
        }

        public RequestResult SetServerConfigurations(string token, List<ServerConfiguration> serverConfigurations)
        {
            return Act(token, "Server configurations persisted.", () => _serverConfigurations = Copy(serverConfigurations));
        }

        public SystemLogsContextsResult GetSystemLogsContexts(string token)
        {
            if (!NeocronBackend.IsValidToken(token))
                return new SystemLogsContextsResult { ExceptionMessage = Refused };
            lock (_lock)
                return new SystemLogsContextsResult { RequestSucceeded = true, Items = _systemLogs.Select(log => log.Context).Distinct().ToList() };
        }

        /// <summary>
        /// At most count logs, of one context where one is given, newest or oldest first.
        /// </summary>
        public SystemLogsResult GetSystemLogsByCount(string token, int count, string context, bool newestFirst)
        {
            if (!NeocronBackend.IsValidToken(token))
                return new SystemLogsResult { ExceptionMessage = Refused };
            lock (_lock)
            {
                var logs = _systemLogs.Where(log => string.IsNullOrEmpty(context) || log.Context == context);
                logs = newestFirst ? logs.OrderByDescending(log => log.TimeStamp) : logs.OrderBy(log => log.TimeStamp);
                return new SystemLogsResult { RequestSucceeded = true, Logs = Copy(logs.Take(count).ToList()) };
            }
        }

        /// <summary>
        /// This process's and machine's figures; the processor usage is over the time since the
        /// call before. A refused call gives no information.
        /// </summary>
        public BackendInformationResult GetBackendInformation(string token, bool collectGarbage)
        {
            if (!NeocronBackend.IsValidToken(token))
                return null;
            if (collectGarbage)
            {
                GC.Collect();
                LogAction("Garbage collected.");
            }

            var process = Process.GetCurrentProcess();
            var computer = new ComputerInfo();
            double cpuUsage;
            lock (_lock)
            {
                var now = DateTime.UtcNow;
                var processorTime = process.TotalProcessorTime;
                var elapsed = (now - _lastSampleTime).TotalMilliseconds * Environment.ProcessorCount;
                cpuUsage = elapsed > 0 ? (processorTime - _lastProcessorTime).TotalMilliseconds * 100 / elapsed : 0;
                _lastProcessorTime = processorTime;
                _lastSampleTime = now;
            }

            return new BackendInformationResult
            {
                RequestSucceeded = true,
                Version = typeof(NeocronBackend).Assembly.GetName().Version.ToString(),
                MachineName = Environment.MachineName,
                ProcessName = process.ProcessName,
                ProcessId = process.Id,
                ServiceInstanceIdentifier = _serviceInstanceIdentifier,
                MemoryUsage = process.WorkingSet64,
                VirtualMemory = process.VirtualMemorySize64,
                TotalMemory = (long)computer.TotalPhysicalMemory,
                AvailableMemoryInMegaBytes = (long)(computer.AvailablePhysicalMemory / 1024 / 1024),
                CpuUsageInPercent = Math.Round(cpuUsage, 2),
                Threads = process.Threads.Count,
                Handles = process.HandleCount
            };
        }

        private RequestResult Act(string token, string logMessage, Action action)
        {
            if (!NeocronBackend.IsValidToken(token))
                return new RequestResult { ExceptionMessage = Refused };
            action();
            LogAction(logMessage);
            return new RequestResult { RequestSucceeded = true };
        }

        private static T Copy<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
