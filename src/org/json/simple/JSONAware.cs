namespace org.json.simple
{
    /// <summary>
    /// A value that can give its own JSON text.
    /// </summary>
    public interface JSONAware
    {
        string toJSONString();
    }
}
