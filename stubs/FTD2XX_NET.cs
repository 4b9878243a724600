// Stand-in for FTDI's FTD2XX_NET driver wrapper: it lists the simulated FTDI channels that are
// attached (SimulatedFtdi.Channels, in FtdiWrapper.cs).
using Intel.GALDETRO.Wrappers.FtdiWrapper;

namespace FTD2XX_NET
{
    public enum FT_DEVICE
    {
        FT_DEVICE_2232H,
        FT_DEVICE_4232H
    }

    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string SerialNumber { get; set; }
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)SimulatedFtdi.Channels.Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            // Only SerialNumber is set, unlike FTD2XX_NET's full node.
            for (int i = 0; i < devicelist.Length && i < SimulatedFtdi.Channels.Count; i++)
                devicelist[i] = new FT_DEVICE_INFO_NODE { SerialNumber = SimulatedFtdi.Channels[i].SerialNumber };
            return FT_STATUS.FT_OK;
        }
    }
}
