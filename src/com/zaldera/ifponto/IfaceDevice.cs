namespace com.zaldera.ifponto
{
    /// <summary>
    /// Device launcher handed to DeviceManager: builds the clock object for one reader's settings.
    /// </summary>
    public interface IfaceDevice
    {
        Device getNewDevice(org.json.simple.JSONObject jsonobject);
    }
}
