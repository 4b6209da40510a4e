namespace org.json.simple
{
    /// <summary>
    /// A value that can write its own JSON text to a writer.
    /// </summary>
    public interface JSONStreamAware
    {
        void writeJSONString(java.io.Writer w);
    }
}
