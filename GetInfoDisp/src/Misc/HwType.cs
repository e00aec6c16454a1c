namespace Misc.Information
{
    /// <summary>
    /// Hardware type the display reports for its FPGA board setting.
    /// </summary>
    public enum HW_TYPE
    {
        UNKOWN,
        WITH_FPGA,
        WITHOUT_FPGA,
    }
}
