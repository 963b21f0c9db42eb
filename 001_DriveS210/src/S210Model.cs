/*
 * Holds one drive's settings as read from the device list sheet. BeginCreatS210 fills it and
 * DeviceCreat reads it. The same instance serves every drive, with only DriveName and DriveIP
 * changed between drives.
 */
using System.Collections.Generic;

namespace Drive_S210
{
    public class S210Model
    {
        public string DriveOrderNo
        {
            get;
            set;
        }
        public string DriveVersions
        {
            get;
            set;
        }

        public string MotorOrderNo
        {
            get;
            set;
        }

        public string DriveName
        {
            get;
            set;
        }

        public string DriveIP
        {
            get;
            set;
        }

        public int MainTelegramNo
        {
            get;
            set;
        }

        public int TorqueTelegramNo
        {
            get;
            set;
        }

        public string NetworkName
        {
            get;
            set;
        }

        /// <summary>
        /// Number and value pairs, applied in order. Entries are only ever appended, never cleared.
        /// </summary>
        public List<Parameter> Parameters = new List<Parameter>();


    }

    public class Parameter
    {
        public string Number;
        public string Value;
    }
}
