using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Neocron.Pegasus.Data.Dto;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Contracts.ViewModels;
using NeocronSuite.Core.DiagnosticsManagement;
using NeocronSuite.Core.EnvironmentManagement;
using NeocronSuite.Core.Services;
using ServerConfigurationEditorViewModel = NeocronSuite.Plugins.Diagnostics.View.ServerConfigurationEditorViewModel;
using NeocronSuite.Plugins.Diagnostics.ViewModels;
using Xunit;

// The tests share the session and the backend stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NeocronSuite.Plugins.Diagnostics.Tests
{
    /// <summary>
    /// Each job through its view model as DiagnosticsPlugin.Start creates it, against the stand-ins.
    /// </summary>
    public class ViewModelTests
    {
        /// <summary>
        /// The same service instance on every access, so seeding and checks here see the state that
        /// the commands change.
        /// </summary>
        private static DiagnosticsManagementService Backend => NeocronBackend.DiagnosticsManagement;

        /// <summary>
        /// Polls every 20 ms and fails through Assert.True once 10 seconds pass without the
        /// condition holding; the asserts after a command that is waited on need its work to have
        /// ended first.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The message is "context type", for example "Zone Error", so assertions can name entries
        /// by message.
        /// </summary>
        private static void AddLog(int minutesAgo, string context, SystemLogEnums type)
        {
            Backend.AddSystemLog(new SystemLog { TimeStamp = DateTime.Now.AddMinutes(-minutesAgo), Context = context, Type = type, Message = $"{context} {type}" });
        }

        [Fact]
        public void BackendLogIsFetchedAndNarrowedBySeverityAndContext()
        {
            Session.Login("tester");
            AddLog(5, "Zone", SystemLogEnums.Error);
            AddLog(4, "Zone", SystemLogEnums.Info);
            AddLog(3, "Chat", SystemLogEnums.Warning);
            AddLog(2, "Chat", SystemLogEnums.Debug);
            AddLog(1, "Zone", SystemLogEnums.Critical);
            var viewModel = new BackendLoggingViewModel();

            viewModel.RefreshCommand.Execute(null);
            WaitFor(() => !viewModel.IsBusy);

            // Of the five seeds, only Critical (1 minute ago), Warning (3) and Error (5) are
            // expected by default, newest first; Info and Debug stay out.
            Assert.Equal(new[] { "Zone Critical", "Chat Warning", "Zone Error" }, viewModel.BackendLogs.Select(log => log.Message));
            // An "All" entry is expected ahead of the backend's contexts.
            Assert.Equal("All", viewModel.Contexts.First());
            Assert.Contains("Zone", viewModel.Contexts);
            Assert.Contains("Chat", viewModel.Contexts);

            // Turning ShowInfo on is expected to bring in the Info entry without another refresh.
            viewModel.ShowInfo = true;
            Assert.Contains("Zone Info", viewModel.BackendLogs.Select(log => log.Message));

            // The lower-case "chat" is still expected to match "Chat". Only Chat Warning remains,
            // because Chat has no Info entry and Debug stays hidden.
            viewModel.Context = "chat";
            viewModel.ContextChangedCommand.Execute(null);
            Assert.Equal(new[] { "Chat Warning" }, viewModel.BackendLogs.Select(log => log.Message));

            // The session expires between the contexts call and the log fetch: the refresh still ends.
            NotifyCollectionChangedEventHandler expire = (sender, e) => NeocronBackend.Logout();
            // Only the backend drops its token here. Session still holds it, so IsLoggedIn stays
            // true while IsSessionValid turns false.
            viewModel.Contexts.CollectionChanged += expire;
            viewModel.RefreshCommand.Execute(null);
            WaitFor(() => !viewModel.IsBusy);
            // Detached so that later changes to the list do not log the backend out again.
            viewModel.Contexts.CollectionChanged -= expire;

            // After logout the token is empty. The fresh view model's lists are checked right
            // after Execute with no wait, and both are expected empty.
            Session.Logout();
            var loggedOut = new BackendLoggingViewModel();
            loggedOut.RefreshCommand.Execute(null);
            Assert.Empty(loggedOut.Contexts);
            Assert.Empty(loggedOut.BackendLogs);
        }

        [Fact]
        public void BackendPerformanceFillsFromTheBackendAndItsCommandsReachIt()
        {
            // The pane is made active before login, and no command runs before the wait. The view
            // model is therefore expected to start filling on its own once the login happens.
            var viewModel = new BackendPerformanceViewModel { HostViewModel = new DockManagerPaneViewModel { IsActive = true } };
            Session.Login("tester");

            WaitFor(() => viewModel.HandlesUsage.Count > 0);
            Assert.Equal(Environment.MachineName, viewModel.MachineName);
            Assert.Equal(Process.GetCurrentProcess().Id, viewModel.ProcessId);
            Assert.EndsWith(" MB", viewModel.MemoryUsage);
            Assert.NotEmpty(viewModel.CpuUsage);
            Assert.NotEmpty(viewModel.AvailableMemoryUsage);
            Assert.NotEmpty(viewModel.ThreadsUsage);

            // The three messages below are read right after these calls with no wait, so each call
            // is expected to have reached the backend by the time Execute returns.
            viewModel.ShutdownCommand.Execute(null);
            viewModel.ReloadCommand.Execute(null);
            viewModel.GcCommand.Execute(null);
            // The backend logs its own actions under the "Diagnostics" context. The three newest
            // lines are expected to hold all three messages, in any order.
            var newest = Backend.GetSystemLogsByCount(Session.CurrentSession.Token, 3, "Diagnostics", true).Logs.Select(log => log.Message).ToList();
            Assert.Contains("Backend shut down.", newest);
            Assert.Contains("Backend reloaded.", newest);
            Assert.Contains("Garbage collected.", newest);
            Session.Logout();
        }

        [Fact]
        public void BackendConfigurationIsFetchedPersistedAndReloaded()
        {
            Session.Login("tester");
            var viewModel = new BackendConfigurationViewModel();

            // Persisting before any fetch is expected to give only a message.
            viewModel.PersistConfigurationCommand.Execute(null);
            WaitFor(() => viewModel.Message != null);
            Assert.Equal("Fetch the configuration before persisting it.", viewModel.Message);

            // Message is cleared before each command so that WaitFor sees the new message rather
            // than the old one.
            viewModel.Message = null;
            viewModel.FetchConfigurationCommand.Execute(null);
            WaitFor(() => viewModel.Message != null);
            Assert.Equal("Configuration fetched.", viewModel.Message);
            Assert.NotNull(viewModel.VirtualFileSystemSettings);
            Assert.NotNull(viewModel.WebServiceSettings);

            viewModel.GeneralBackendSettings.ServerName = "Edited";
            viewModel.Message = null;
            viewModel.PersistConfigurationCommand.Execute(null);
            WaitFor(() => viewModel.Message != null);
            Assert.Equal("Configuration persisted.", viewModel.Message);
            // Read back from the backend itself, so the edit on the fetched object reached the
            // stored settings.
            Assert.Equal("Edited", Backend.GetSettings(Session.CurrentSession.Token).GeneralBackendSettings.ServerName);

            viewModel.Message = null;
            viewModel.ReloadBackendCommand.Execute(null);
            WaitFor(() => viewModel.Message != null);
            Assert.Equal("Backend reloaded", viewModel.Message);

            Session.Logout();
            viewModel.Message = null;
            viewModel.FetchConfigurationCommand.Execute(null);
            WaitFor(() => viewModel.Message != null);
            // The backend's refusal text is expected with a prefix, while the settings fetched
            // earlier remain in the view model.
            Assert.Equal("An error occured: The session token is not valid.", viewModel.Message);
            Assert.Equal("Edited", viewModel.GeneralBackendSettings.ServerName);
        }

        [Fact]
        public void ServerConfigurationsAreEditedFlagByFlagAndPersisted()
        {
            Session.Login("tester");
            // Alpha's flags are Production | Restricted = 1 | 8 = 9; Beta has none.
            Backend.SetServerConfigurations(Session.CurrentSession.Token, new List<ServerConfiguration>
            {
                new ServerConfiguration { Name = "Alpha", Flags = (int)(ServerFlags.Production | ServerFlags.Restricted), Addresses = new List<string> { "localhost:7000" } },
                new ServerConfiguration { Name = "Beta", Addresses = new List<string>() }
            });
            var viewModel = new ServerConfigurationEditorViewModel();

            viewModel.FetchConfigurationCommand.Execute(null);
            WaitFor(() => !viewModel.IsBusy);

            var alpha = viewModel.Configurations[0];
            // One entry per ServerFlags name, in declaration order.
            Assert.Equal(Enum.GetNames(typeof(ServerFlags)), alpha.ServerFlags.Select(flag => flag.Name));
            // For Flags 9, only Production (1) and Restricted (8) are set.
            Assert.Equal(new[] { true, false, false, true }, alpha.ServerFlags.Select(flag => flag.IsActive));
            Assert.All(viewModel.Configurations[1].ServerFlags, flag => Assert.False(flag.IsActive));

            // Turning Testing on gives 9 | 2 = 11, and turning Production off gives 10, which is
            // Testing | Restricted.
            alpha.ServerFlags[1].IsActive = true;
            alpha.ServerFlags[0].IsActive = false;
            Assert.Equal((int)(ServerFlags.Testing | ServerFlags.Restricted), alpha.Flags);

            alpha.Description = "Edited";
            viewModel.PersistConfigurationCommand.Execute(null);
            WaitFor(() => !viewModel.IsBusy);
            var stored = Backend.GetServerConfigurations(Session.CurrentSession.Token).ServerConfigurations;
            // Both configurations are expected back in their original order, with the flag change
            // and the description stored.
            Assert.Equal(new[] { "Alpha", "Beta" }, stored.Select(configuration => configuration.Name));
            Assert.Equal((int)(ServerFlags.Testing | ServerFlags.Restricted), stored[0].Flags);
            Assert.Equal("Edited", stored[0].Description);

            Session.Logout();
            // A fetch after logout is expected to leave the list empty.
            viewModel.FetchConfigurationCommand.Execute(null);
            WaitFor(() => !viewModel.IsBusy);
            Assert.Empty(viewModel.Configurations);
        }
    }
}
