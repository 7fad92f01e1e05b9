/*
 * Exposes one ServerFlags bit of a shared ServerConfigurationViewModel as a named on/off item.
 * Setting IsActive sets or clears that bit in the parent's integer Flags and leaves the other bits
 * alone.
 */
using NeocronSuite.Core.EnvironmentManagement;
using System;
using uneX.Hurricane.Extensions;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics.ViewModels
{
    public class ServerFlagViewModel : ViewModel<ServerFlagViewModel>
    {
        private readonly ServerConfigurationViewModel _serverConfigurationViewModel;

        private readonly ServerFlags _flag;

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; Notify(nameof(Name)); }
        }


        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            // Every assignment raises Notify and rewrites the bit, even when the value is the
            // same.
            set { _isActive = value; Notify(nameof(IsActive)); UpdateFlags(); }
        }

        private void UpdateFlags()
        {
            if (this.IsActive)
            {
                _serverConfigurationViewModel.Flags |= (int)_flag;

            }
            else
            {
                // For example, Flags 0b0110 with flag 0b0100 becomes 0b0010.
                _serverConfigurationViewModel.Flags &= ~(int)_flag;
            }
        }

        public ServerFlagViewModel(ServerConfigurationViewModel serverConfigurationViewModel, ServerFlags flag)
        {
            _serverConfigurationViewModel = serverConfigurationViewModel;
            _flag = flag;
            // Assigning IsActive here runs UpdateFlags, which writes back the bit just read, so
            // Flags ends up unchanged.
            IsActive = serverConfigurationViewModel.Flags.HasEnumFlag(flag);
            Name = flag.ToString();

        }
    }
}
