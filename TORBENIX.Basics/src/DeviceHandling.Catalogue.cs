using System.Collections.Generic;

namespace TORBENIX.Basics {
    /// <summary>
    /// The device catalogue half of DeviceHandling: the handlings known from the device data
    /// (TORBENIX.Services.DeviceInfoService), keyed by their id.
    /// </summary>
    public partial class DeviceHandling {
        private static readonly Dictionary<int, DeviceHandling> handlings = new Dictionary<int, DeviceHandling>();

        public static Dictionary<int, DeviceHandling> Handlings {
            get { return handlings; }
        }

        public static void ClearHandlings() {
            handlings.Clear();
        }

        public int ID {
            get { return handlingsId; }
            set { handlingsId = value; }
        }

        public string Name { get; set; }

        public DeviceManufacturer Manufacturer { get; set; }

        /// <summary>
        /// Notes shown beside the handling, by rating; null where there is none.
        /// </summary>
        public string HandlingGreen { get; set; }
        public string HandlingYellow { get; set; }
        public string HandlingRed { get; set; }
        public string HandlingUnknown { get; set; }
    }

    public class DeviceManufacturer {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
