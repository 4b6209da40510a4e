namespace com.zaldera.ifponto
{
    /// <summary>
    /// Sends one batch of records to a clock, adding a result row per record; a return above 0
    /// marks the batch done.
    /// </summary>
    public interface IfaceListPerform
    {
        int perform(Device device, org.json.simple.JSONArray users, org.json.simple.JSONArray result, object[] args);
    }
}
