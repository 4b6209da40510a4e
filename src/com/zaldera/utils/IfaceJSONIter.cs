namespace com.zaldera.utils
{
    /// <summary>
    /// Callback of Util.jsonIter, called once for each object of the array. A nonzero return
    /// stops the walk; args and aux are handed on as given and may be null.
    /// </summary>
    public interface IfaceJSONIter
    {
        int perform(org.json.simple.JSONObject jsonobject, object[] args, int[] aux);
    }
}
