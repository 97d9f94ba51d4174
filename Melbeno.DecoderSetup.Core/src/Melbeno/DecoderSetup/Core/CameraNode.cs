/*
 * Describes one entry of a camera tree, such as a server, with its stream address, credentials and
 * channel number, and keeps its child entries in an observable collection. Nodes can be copied
 * with Clone, sorted with CompareTo, and bound to a view that is told when the whole Children
 * collection is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DecoderLib;
namespace Melbeno.DecoderSetup.Core
{
    public class CameraNode : ICloneable, IComparable, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until Children is assigned, which Clone allows for.
        /// </summary>
        private ObservableCollection<CameraNode> _children;
        
        public bool Checked { get; set; } = false;
        public string? Icon { get; set; }
        public string Name { get; set; }
        public NodeType Type { get; set; }
        public StreamModeType IsIp { get; set; }
        public string UrlOrIp { get; set; }
        public string SubStreamUrl { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int ChannelNumberInCamera { get; set; }
        public string ServerInfo { get; set; }
        public bool Loaded { get; set; } = false;
        public string DeviceModel { get; set; }
        public bool ManuallyAdded { get; set; } = false;

        public ObservableCollection<CameraNode> Children
        {
            get => _children;
            set
            {
                _children = value;
                // Fires only when the collection itself is swapped; adding or removing items
                // raises the collection's own CollectionChanged instead.
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Copies the node's fields into a new node, but the children themselves are shared, not
        /// cloned, and ManuallyAdded is not copied.
        /// </summary>
        public object Clone()
        {
            // The copy gets its own collection, so adding or removing children on it leaves the
            // original's list unchanged.
            var newNode = new CameraNode
            {
                Checked = this.Checked,
                Name = this.Name,
                Icon = this.Icon,
                Type = this.Type,
                IsIp = this.IsIp,
                UrlOrIp = this.UrlOrIp,
                SubStreamUrl = this.SubStreamUrl,
                Port = this.Port,
                Username = this.Username,
                Password = this.Password,
                ChannelNumberInCamera = this.ChannelNumberInCamera,
                ServerInfo = this.ServerInfo,
                Loaded = this.Loaded,
                DeviceModel = this.DeviceModel,
                Children = new ObservableCollection<CameraNode>()
            };
            // A source whose Children was never set yields a copy with an empty collection rather
            // than null.
            if (this.Children != null)
            {
                foreach (var child in this.Children)
                {
                    newNode.Children.Add(child);
                }
            }
            return newNode;
        }
        
        /// <summary>
        /// Server nodes sort by Name and all others by UrlOrIp, using culture-sensitive string
        /// comparison; a null Name or UrlOrIp on this node throws.
        /// </summary>
        public int CompareTo(object? obj)
        {
            if (obj == null)
                return 1;

            if (obj is CameraNode cameraNode)
            {
                // The type of this node alone picks the key: a Server node compared with a camera
                // node compares both Names, while a camera node compares both UrlOrIp values.
                return this.Type == NodeType.Server
                    ? Name.CompareTo(cameraNode.Name)
                    : UrlOrIp.CompareTo(cameraNode.UrlOrIp);
            }

            // A list mixing CameraNode with other objects fails to sort here.
            throw new ArgumentException("Object is not a CameraNode");
        }
        
        /// <summary>
        /// Only a change to Children raises this event; the other properties change silently.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, here "Children".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
