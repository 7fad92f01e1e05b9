/*
 * Holds one server configuration in editable, bindable form for an Xceed property grid.
 * SetConfigruation copies the fields from a ServerConfiguration and rebuilds ServerFlags with one
 * entry per ServerFlags enum value. GetConfigruation builds a new ServerConfiguration from the
 * current property values. The attributes shape the grid: ServerFlags is hidden from it and
 * Credentials is shown as an expandable nested object.
 */
using NeocronSuite.Core;
using NeocronSuite.Core.DiagnosticsManagement;
using NeocronSuite.Core.EnvironmentManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace NeocronSuite.Plugins.Diagnostics.ViewModels
{
    public class ServerConfigurationViewModel : ManagedViewModel<ServerConfigurationViewModel>
    {
        private string _description;
        private string _category;
        private ObservableCollection<String> _addresses;
        private string _virtualFileSystemSection;
        private bool _isPublic;
        /// <summary>
        /// Kept as a raw int and passed through unchanged by both SetConfigruation and
        /// GetConfigruation.
        /// </summary>
        private int _flags;
        private string _name;
        private BackendCredentials _credentials;
        private ObservableCollection<ServerFlagViewModel> _serverFlags;

        public ServerConfigurationViewModel() : base()
        {
            ServerFlags = new ObservableCollection<ServerFlagViewModel>();
        }

        /// <summary>
        /// Browsable(false) keeps this collection out of the property grid.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<ServerFlagViewModel> ServerFlags
        {
            get { return _serverFlags; }
            set { _serverFlags = value; Notify("ServerFlags"); }
        }

        public String Description
        {
            get { return _description; }
            set { _description = value; Notify("Description"); }
        }

        public String Category
        {
            get { return _category; }
            set { _category = value; Notify("Category"); }
        }

        public ObservableCollection<String> Addresses
        {
            get { return _addresses; }
            set { _addresses = value; Notify("Addresses"); }
        }

        public String VirtualFileSystemSection
        {
            get { return _virtualFileSystemSection; }
            set { _virtualFileSystemSection = value; Notify("VirtualFileSystemSection"); }
        }

        public bool IsPublic
        {
            get { return _isPublic; }
            set { _isPublic = value; Notify("IsPublic"); }
        }

        public int Flags
        {
            get { return _flags; }
            set { _flags = value; Notify("Flags"); }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; Notify("Name"); }
        }

        /// <summary>
        /// ExpandableObject lets the Xceed grid expand Credentials into its own sub-properties.
        /// </summary>
        [ExpandableObject]
        public BackendCredentials Credentials
        {
            get { return _credentials; }
            set { _credentials = value; Notify("Credentials"); }
        }

        protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs)
        {
        }

        protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs)
        {
        }

        protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent)
        {
        }

        /// <summary>
        /// Addresses is copied into a new ObservableCollection, and that constructor throws if the
        /// source Addresses is null. Null Credentials are replaced with a new BackendCredentials,
        /// so Credentials is non-null after this call.
        /// </summary>
        public void SetConfigruation(ServerConfiguration serverConfiguration)
        {
            Name = serverConfiguration.Name;
            Flags = serverConfiguration.Flags;
            IsPublic = serverConfiguration.IsPublic;
            VirtualFileSystemSection = serverConfiguration.VirtualFileSystemSection;
            Addresses = new ObservableCollection<string>(serverConfiguration.Addresses);
            Category = serverConfiguration.Category;
            Description = serverConfiguration.Description;
            Credentials = serverConfiguration.Credentials ?? new BackendCredentials();
            // One flag view model per ServerFlags value, in place of those of an earlier load.
            ServerFlags.Clear();
            // Enum.GetValues returns the values sorted by numeric value. Each ServerFlagViewModel
            // receives this view model along with its flag.
            foreach (ServerFlags flag in Enum.GetValues(typeof(ServerFlags)))
            {
                    ServerFlags.Add(new ServerFlagViewModel(this, flag));
            }
        }

        /// <summary>
        /// The constructor leaves Addresses null, so this call needs SetConfigruation (or an
        /// Addresses assignment) to have run first, or ToList throws. ToList creates a new list, so
        /// later edits to Addresses do not reach the returned object.
        /// </summary>
        public ServerConfiguration GetConfigruation()
        {
            return new ServerConfiguration()
            {
                Name = Name,
                Flags = Flags,
                IsPublic = IsPublic,
                VirtualFileSystemSection = VirtualFileSystemSection,
                Category = Category,
                Description = Description,
                Credentials = Credentials,
                Addresses = Addresses.ToList()
            };
        }
    }
}
