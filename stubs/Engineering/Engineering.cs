// Stand-in for the engineering host (driven through its Siemens.Engineering API), which is the
// maker's and not to be had. It has the namespaces, types and members that S210DAL uses and no
// others, holds the project in memory and prints one line for each change it receives, so a run
// shows the project it built. Paths are read as the host reads them on Windows, with a backslash
// separating folders. A new S210 device carries a drive (its default motor, then its drive
// interface, which offers download and going online) and a PROFINET station whose interface holds
// the network node; its drive object carries main telegram 105 and parameters named p<number>
// (with an optional [index]).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Siemens.Engineering.Connection;
using Siemens.Engineering.Download;
using Siemens.Engineering.Download.Configurations;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.MC.Drives;
using Siemens.Engineering.MC.Drives.DFI;
using Siemens.Engineering.Online;

namespace Siemens.Engineering
{
    public enum TiaPortalMode { WithoutUserInterface }

    public class TiaPortal : IDisposable
    {
        /// <summary>
        /// The mode is ignored and no host is started here. The real constructor launches a host
        /// instance.
        /// </summary>
        public TiaPortal(TiaPortalMode mode) { }

        /// <summary>Ends the host instance, its projects closed unsaved.</summary>
        public void Dispose() { Console.WriteLine("portal closed"); }

        public ProjectComposition Projects { get; } = new ProjectComposition();

        /// <summary>The host processes running on this machine: none here.</summary>
        public static IList<TiaPortalProcess> GetProcesses() { return new List<TiaPortalProcess>(); }
    }

    public class TiaPortalProcess
    {
        public TiaPortal Attach() { return new TiaPortal(TiaPortalMode.WithoutUserInterface); }
    }

    public class ProjectComposition
    {
        readonly List<Project> projects = new List<Project>();

        public int Count { get { return projects.Count; } }
        public Project this[int index] { get { return projects[index]; } }

        /// <summary>Makes the project folder name in targetDirectory, with its project file; refuses an existing folder.</summary>
        public Project Create(DirectoryInfo targetDirectory, string name)
        {
            string folder = Path.Combine(Host.Path(targetDirectory.FullName), name);
            if (Directory.Exists(folder)) throw new InvalidOperationException("The project folder " + folder + " already exists.");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name + Project.Extension);
            File.WriteAllText(file, name + Environment.NewLine);
            Console.WriteLine("project created: " + file);
            return Add();
        }

        /// <summary>Opens the project of an existing project file.</summary>
        public Project Open(FileInfo path)
        {
            // Only the file's existence and extension are checked. The project returned always
            // starts with no devices, whatever the file holds, whereas the real host loads the
            // devices saved in it.
            string file = Host.Path(path.FullName);
            if (!File.Exists(file) || !file.EndsWith(Project.Extension)) throw new FileNotFoundException("No project file " + file + ".", file);
            Console.WriteLine("project opened: " + file);
            return Add();
        }

        Project Add()
        {
            var project = new Project();
            projects.Add(project);
            return project;
        }
    }

    public class Project
    {
        internal const string Extension = ".ap";
        public DeviceComposition Devices { get; } = new DeviceComposition();
    }

    static class Host
    {
        /// <summary>A path as the host reads it: a backslash separates folders.</summary>
        internal static string Path(string path) { return path.Replace('\\', '/'); }
    }
}

namespace Siemens.Engineering.HW
{
    public class DeviceComposition
    {
        readonly List<Device> devices = new List<Device>();

        public Device this[int index] { get { return devices[index]; } }

        /// <summary>typeIdentifier: "OrderNumber:&lt;order number&gt;/V&lt;version&gt;/S210".</summary>
        public Device CreateWithItem(string typeIdentifier, string name, string deviceName)
        {
            string[] parts = typeIdentifier.Split('/');
            // Only S210 identifiers are accepted here. The real host creates a device for any
            // catalog type identifier.
            if (!typeIdentifier.StartsWith("OrderNumber:") || parts.Length != 3 || parts[2] != "S210" || !parts[1].StartsWith("V"))
                throw new ArgumentException("Unknown type identifier " + typeIdentifier + ".");
            var device = new Device(name, parts[0].Substring("OrderNumber:".Length));
            devices.Add(device);
            Console.WriteLine("device created: " + name + " " + typeIdentifier);
            return device;
        }
    }

    public class Device
    {
        internal Device(string name, string orderNumber)
        {
            Name = name;
            var drive = new DeviceItem(this, "Drive_1", orderNumber);
            drive.Add(new DeviceItem(this, "Motor", "default"));
            DeviceItem driveInterface = drive.Add(new DeviceItem(this, "Drive interface", null));
            driveInterface.Services.Add(new DownloadProvider(this));
            driveInterface.Services.Add(new OnlineProvider(this));
            drive.Services.Add(new DriveObjectContainer(this));
            drive.Services.Add(new OnlineDriveObjectContainer(this));
            var station = new DeviceItem(this, "PROFINET station", null);
            station.Add(new DeviceItem(this, "PROFINET interface", null)).Services.Add(new NetworkInterface(this));
            DeviceItems.Add(drive);
            DeviceItems.Add(station);
        }

        internal string Name { get; }
        public string TypeIdentifier { get { return "System:Device.S210"; } }
        public DeviceItemComposition DeviceItems { get; } = new DeviceItemComposition();
        public DeviceItemComposition Items { get { return DeviceItems; } }
    }

    public class DeviceItemComposition : List<DeviceItem>
    {
    }

    public class DeviceItem
    {
        readonly Device device;
        DeviceItem parent;
        internal readonly List<object> Services = new List<object>();

        internal DeviceItem(Device device, string name, string orderNumber)
        {
            this.device = device;
            Name = name;
            OrderNumber = orderNumber;
        }

        internal string Name { get; }
        internal string OrderNumber { get; }
        public DeviceItemComposition DeviceItems { get; } = new DeviceItemComposition();
        public DeviceItemComposition Items { get { return DeviceItems; } }

        public T GetService<T>() where T : class { return Services.OfType<T>().FirstOrDefault(); }

        internal DeviceItem Add(DeviceItem item)
        {
            item.parent = this;
            DeviceItems.Add(item);
            return item;
        }

        public void Delete()
        {
            parent.DeviceItems.Remove(this);
            Console.WriteLine(device.Name + ": deleted " + Name + " (" + OrderNumber + ")");
        }

        /// <summary>Plugs a new sub-item, after those there are (position 0xffff: the next free place).</summary>
        public DeviceItem PlugNew(string typeIdentifier, string name, int positionNumber)
        {
            if (!typeIdentifier.StartsWith("OrderNumber:")) throw new ArgumentException("Unknown type identifier " + typeIdentifier + ".");
            // positionNumber is ignored, and the item always goes after the existing ones. The
            // real host plugs it at the position given.
            DeviceItem item = Add(new DeviceItem(device, name, typeIdentifier.Substring("OrderNumber:".Length)));
            Console.WriteLine(device.Name + ": plugged " + name + " " + item.OrderNumber);
            return item;
        }
    }

    public class Subnet
    {
    }

    public class Node
    {
        readonly Device device;
        readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        internal Node(Device device) { this.device = device; }

        public void SetAttribute(string name, object value)
        {
            // Any name and value are stored here. The real host throws for an attribute the node
            // does not have.
            attributes[name] = value;
            Console.WriteLine(device.Name + ": " + name + " = " + value);
        }
    }
}

namespace Siemens.Engineering.HW.Features
{
    public class NetworkInterface
    {
        internal NetworkInterface(Device device) { Nodes = new List<Node> { new Node(device) }; }

        public IList<Node> Nodes { get; }
    }
}

namespace Siemens.Engineering.MC.Drives.Enums
{
    public enum TelegramType { MainTelegram }
}

namespace Siemens.Engineering.MC.Drives
{
    using Siemens.Engineering.MC.Drives.Enums;

    public class DriveObjectContainer
    {
        internal DriveObjectContainer(Device device) { DriveObjects = new List<DriveObject> { new DriveObject(device) }; }

        public IList<DriveObject> DriveObjects { get; }
    }

    public class DriveObject
    {
        internal DriveObject(Device device)
        {
            Telegrams = new TelegramComposition(device);
            Parameters = new DriveParameterComposition(device);
        }

        public TelegramComposition Telegrams { get; }
        public DriveParameterComposition Parameters { get; }
    }

    public class TelegramComposition
    {
        readonly Device device;
        readonly List<Telegram> telegrams = new List<Telegram>();

        internal TelegramComposition(Device device)
        {
            this.device = device;
            telegrams.Add(new Telegram(device, TelegramType.MainTelegram, 105));
        }

        public Telegram Find(TelegramType type) { return telegrams.FirstOrDefault(t => t.Type == type); }

        public bool InsertTorqueTelegram(int telegramNumber)
        {
            telegrams.Add(new Telegram(device, null, telegramNumber));
            Console.WriteLine(device.Name + ": torque telegram " + telegramNumber + " inserted");
            return true;
        }
    }

    public class Telegram
    {
        readonly Device device;
        int number;

        internal Telegram(Device device, TelegramType? type, int number)
        {
            this.device = device;
            Type = type;
            this.number = number;
        }

        internal TelegramType? Type { get; }

        public int TelegramNumber
        {
            get { return number; }
            set
            {
                number = value;
                Console.WriteLine(device.Name + ": main telegram " + value);
            }
        }
    }

    public class DriveParameterComposition
    {
        readonly Device device;
        readonly Dictionary<string, DriveParameter> parameters = new Dictionary<string, DriveParameter>();

        internal DriveParameterComposition(Device device) { this.device = device; }

        /// <summary>The parameter named p&lt;number&gt; or p&lt;number&gt;[&lt;index&gt;]; null for any other name.</summary>
        public DriveParameter Find(string name)
        {
            if (!System.Text.RegularExpressions.Regex.IsMatch(name, @"^[pP]\d+(\[\d+\])?$")) return null;
            DriveParameter p;
            // Any p-number is made on its first request, so a well-formed name never gives null
            // here. The real host gives null for a parameter the drive does not have.
            if (!parameters.TryGetValue(name, out p)) parameters[name] = p = new DriveParameter(device, name);
            return p;
        }
    }

    public class DriveParameter
    {
        readonly Device device;
        readonly string name;
        object value;

        internal DriveParameter(Device device, string name)
        {
            this.device = device;
            this.name = name;
        }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Console.WriteLine(device.Name + ": " + name + " = " + value);
            }
        }
    }

    public class OnlineDriveObjectContainer
    {
        internal OnlineDriveObjectContainer(Device device) { OnlineDriveObjects = new List<OnlineDriveObject> { new OnlineDriveObject(device) }; }

        public IList<OnlineDriveObject> OnlineDriveObjects { get; }
    }

    public class OnlineDriveObject
    {
        readonly OnlineDriveFunctionInterface functions;

        internal OnlineDriveObject(Device device) { functions = new OnlineDriveFunctionInterface(device); }

        public T GetService<T>() where T : class { return functions as T; }
    }
}

namespace Siemens.Engineering.MC.Drives.DFI
{
    public class OnlineDriveFunctionInterface
    {
        internal OnlineDriveFunctionInterface(Device device) { DriveDomainFunctions = new DriveDomainFunctions(device); }

        public DriveDomainFunctions DriveDomainFunctions { get; }
    }

    public class DriveDomainFunctions
    {
        readonly Device device;

        internal DriveDomainFunctions(Device device) { this.device = device; }

        public bool PerformRAMtoROMCopyAllDriveObject()
        {
            // Nothing reaches a drive here, and true is returned every time.
            Console.WriteLine(device.Name + ": RAM copied to ROM");
            return true;
        }
    }
}

namespace Siemens.Engineering.Connection
{
    public interface IConfiguration
    {
    }

    public class ConnectionConfiguration
    {
        public ConfigurationModeComposition Modes { get; } = new ConfigurationModeComposition();
    }

    public class ConfigurationModeComposition
    {
        public ConfigurationMode Find(string name) { return name == "PN/IE" ? new ConfigurationMode() : null; }
    }

    public class ConfigurationMode
    {
        public ConfigurationPcInterfaceComposition PcInterfaces { get; } = new ConfigurationPcInterfaceComposition();
    }

    public class ConfigurationPcInterfaceComposition
    {
        /// <summary>The PC's network adapter of that description (number 1: the first of them), or null.</summary>
        public ConfigurationPcInterface Find(string name, int number)
        {
            bool present = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Any(n => n.Description == name);
            return present && number == 1 ? new ConfigurationPcInterface(name) : null;
        }
    }

    public class ConfigurationPcInterface
    {
        internal ConfigurationPcInterface(string name)
        {
            TargetInterfaces = new List<ConfigurationTargetInterface> { new ConfigurationTargetInterface(name) };
        }

        public IList<ConfigurationTargetInterface> TargetInterfaces { get; }
    }

    public class ConfigurationTargetInterface : IConfiguration
    {
        internal ConfigurationTargetInterface(string adapter) { Adapter = adapter; }
        internal string Adapter { get; }
    }
}

namespace Siemens.Engineering.Download.Configurations
{
    public class DownloadConfiguration
    {
        internal DownloadConfiguration(string message) { Message = message; }
        public string Message { get; }
    }

    public class StartDriveDownloadCheckConfiguration : DownloadConfiguration
    {
        internal StartDriveDownloadCheckConfiguration(string message) : base(message) { }
        public bool Checked { get; set; }
    }
}

namespace Siemens.Engineering.Download
{
    public delegate void DownloadConfigurationDelegate(DownloadConfiguration downloadConfiguration);

    public enum DownloadOptions { Software }

    public enum DownloadResultState { Success, Error }

    public class DownloadResult
    {
        internal DownloadResult(DownloadResultState state) { State = state; }
        public DownloadResultState State { get; }
    }

    public class DownloadProvider
    {
        readonly Device device;

        internal DownloadProvider(Device device) { this.device = device; }

        public ConnectionConfiguration Configuration { get; } = new ConnectionConfiguration();

        /// <summary>Downloads the drive's configuration once the pre-download check is ticked.</summary>
        public DownloadResult Download(IConfiguration configuration, DownloadConfigurationDelegate preDownloadDelegate,
            DownloadConfigurationDelegate postDownloadDelegate, DownloadOptions downloadOptions)
        {
            var check = new StartDriveDownloadCheckConfiguration("Start the drive download: the drive's configuration is replaced.");
            preDownloadDelegate(check);
            if (!check.Checked) return new DownloadResult(DownloadResultState.Error);
            // Nothing is sent to a device here; the adapter name is only printed.
            Console.WriteLine(device.Name + ": downloaded over " + ((ConfigurationTargetInterface)configuration).Adapter);
            postDownloadDelegate(new DownloadConfiguration("Download to " + device.Name + " completed."));
            return new DownloadResult(DownloadResultState.Success);
        }
    }
}

namespace Siemens.Engineering.Online
{
    public enum OnlineState { Online }

    public class OnlineProvider
    {
        readonly Device device;

        internal OnlineProvider(Device device) { this.device = device; }

        public OnlineState GoOnline()
        {
            // No connection is made here, and Online is returned every time.
            Console.WriteLine(device.Name + ": online");
            return OnlineState.Online;
        }
    }
}
