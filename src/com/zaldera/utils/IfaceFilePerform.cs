namespace com.zaldera.utils
{
    /// <summary>
    /// Callback of FiledirIter.perform, called with the path of each matching entry and the
    /// object given to perform.
    /// </summary>
    public interface IfaceFilePerform
    {
        int filePerform(string filename, object obj);
    }
}
