/*
 * Holds network adapter settings: address, subnet mask, gateway, DNS and the DHCP choice, each
 * raising PropertyChanged after it is set. UseDhcp and NotUseDhcp are two views of one stored
 * flag, and each setter raises the change for both names. Controls bound to either property
 * therefore stay consistent.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DecoderSetup.UI.Annotations;

namespace DecoderSetup.UI.Model
{
    public class NICSettingsValue : INotifyPropertyChanged
    {
        private string _ipv4;
        private string _subnet;
        private string _gateway;
        private string _dns;
        private bool _useDncp;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Ipv4
        {
            get { return _ipv4; }
            set
            {
                _ipv4 = value;
                OnPropertyChanged("Ipv4");
            }
        }

        public string Subnet
        {
            get { return _subnet; }
            set
            {
                _subnet = value;
                OnPropertyChanged("Subnet");
            }
        }

        public string Gateway
        {
            get { return _gateway; }
            set
            {
                _gateway = value;
                OnPropertyChanged("Gateway");
            }
        }

        public string Dns
        {
            get { return _dns; }
            set
            {
                _dns = value;
                OnPropertyChanged("Dns");
            }
        }

        /// <summary>
        /// For example, setting UseDhcp to true stores true, and both UseDhcp and NotUseDhcp are
        /// announced as changed.
        /// </summary>
        public bool UseDhcp
        {
            get { return _useDncp; }
            set
            {
                _useDncp = value;
                OnPropertyChanged("UseDhcp");
                OnPropertyChanged("NotUseDhcp");
            }
        }

        /// <summary>
        /// This stores the inverse of the given value: setting NotUseDhcp to true stores false, so
        /// UseDhcp then reads false. The flag defaults to false, so NotUseDhcp starts as true.
        /// </summary>
        public bool NotUseDhcp
        {
            get { return !_useDncp; }
            set
            {
                _useDncp = !value;
                OnPropertyChanged("NotUseDhcp");
                OnPropertyChanged("UseDhcp");
            }
        }
    }
}
