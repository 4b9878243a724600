namespace Intel.GALDETRO.Services.Jtag
{
    /// <summary>
    /// Values start at 0 and follow declaration order.
    /// </summary>
    public enum JtagInterfaceType
    {
        VCD_FPGA = 0,
        USB_TO_JTAG_FTDI,
        TTK3
    }

    //Decides if the data is coming MSB or LSB to TDO on rising edge of TCK
    public enum TDO_SHIFT_MODE
    {
        LEFT = 0,
        RIGHT
    };
}
