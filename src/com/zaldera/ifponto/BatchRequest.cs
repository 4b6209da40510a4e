using ikvm.@internal;
using java.io;
using java.lang;
using java.util;
using org.json.simple;


namespace com.zaldera.ifponto
{
    /// <summary>
    /// A queued batch file of staff lists or biometrics for one reader. Queue access is guarded by
    /// the class lock.
    /// </summary>
    public class BatchRequest : com.zaldera.utils.Verbosity
    {
        public static java.util.HashMap listQueue;
        public string filename;
        public org.json.simple.JSONArray json;
        public string nro;
        public long start;
        public BatchRequest.State state;

        public static void cleanASCII(org.json.simple.JSONArray jsona)
        {
            BatchRequest.AsciiCleaner t = new BatchRequest.AsciiCleaner();
            com.zaldera.utils.Util.jsonIter(jsona, t, null, null);
        }

        /// <summary>
        /// Picks the person's badge number from the "nro_cartao" card list and stores it as
        /// "cracha".
        /// </summary>
        private static void addCracha(org.json.simple.JSONObject b)
        {
            JSONArray jSONArray = (JSONArray)b.get("nro_cartao");
            string text = "0";
            for (java.util.Iterator iterator = jSONArray.iterator(); iterator.hasNext();)
            {
                JSONObject jSONObject = (JSONObject)iterator.next();
                JSONObject jSONObject2 = jSONObject;
                // A card counts as active unless its "ativo" field is present and reads "0"; a
                // card with no "ativo" field is taken as active.
                if (!jSONObject2.containsKey("ativo") || !java.lang.String.instancehelper_equals(java.lang.Object.instancehelper_toString(jSONObject2.get("ativo")), "0"))
                {
                    JSONObject jSONObject3 = jSONObject;
                    if (jSONObject3.containsKey("nro"))
                    {
                        // The first active card that has a "nro" wins, and later cards are not
                        // examined. With no such card, the badge stays "0".
                        text = java.lang.Object.instancehelper_toString(jSONObject3.get("nro"));
                        break;
                    }
                }
            }
            // "cracha" is always written, so every person entry that carries "nro_cartao" ends up
            // with a badge, even when the card list holds no active card.
            b.put("cracha", (object)text);
        }

        private static BatchRequest getByFilename(string b)
        {
            // The same class lock is taken as in put and clean, so the lookup never sees the map
            // while it is being changed.
            lock (ClassLiteral<BatchRequest>.Value)
            {
                if (BatchRequest.listQueue == null)
                {
                    return null;
                }
                for (java.util.Iterator iterator = BatchRequest.listQueue.entrySet().iterator(); iterator.hasNext();)
                {
                    java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                    if (java.lang.String.instancehelper_equals((string)entry.getKey(), b))
                    {
                        return (BatchRequest)entry.getValue();
                    }
                }
                return null;
            }
        }

        public BatchRequest(string str, org.json.simple.JSONArray jsona)
        {
            filename = "";
            json = null;
            nro = "";
            start = 0L;
            state = State.WAITING;
            // The file name is split on "_" into at most five parts, and the second part becomes
            // the reader number. For example, "x_12_list_a.json" gives nro "12". A name without
            // "_" has no second part and makes the index fail.
            string[] array = java.lang.String.instancehelper_split(str, "_", 5);
            filename = str;
            json = jsona;
            nro = array[1];
            // The queue is created lazily by the first request. That is why the static helpers
            // treat a null queue as empty.
            if (BatchRequest.listQueue == null)
            {
                BatchRequest.listQueue = new java.util.HashMap();
            }
        }

        public static int clean()
        {
            lock (ClassLiteral<BatchRequest>.Value)
            {
                int num = 0;
                if (BatchRequest.listQueue == null)
                {
                    return 0;
                }
                // Keys are collected first and removed after the loop, because removing during the
                // entry-set iteration would break the iterator. The array is sized to the queue,
                // which bounds how many keys can be collected.
                string[] array = new string[BatchRequest.listQueue.size()];
                for (java.util.Iterator iterator = BatchRequest.listQueue.entrySet().iterator(); iterator.hasNext();)
                {
                    java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                    BatchRequest batchRequest = (BatchRequest)entry.getValue();
                    BatchRequest batchRequest2 = batchRequest;
                    if (batchRequest2.state == State.DONE)
                    {
                        string text = (string)entry.getKey();
                        batchRequest2.verboseINFO(new java.lang.StringBuilder().append(text).append(" processado.").toString());
                        java.io.File file = new java.io.File(text);
                        java.io.File file2 = file;
                        // A finished file is dropped from the queue even when deletion fails, so
                        // it is queued again on the next scan.
                        if (file2.delete())
                        {
                            batchRequest2.verboseINFO(new java.lang.StringBuilder().append(text).append(" removido.").toString());
                        }
                        else
                        {
                            batchRequest2.verboseERROR(new java.lang.StringBuilder().append("Falha ao tentar remover: ").append(text).toString());
                        }
                        array[num] = text;
                        num = num + 1;
                    }
                    else if (batchRequest2.state == State.FAIL)
                    {
                        // Failed requests leave the queue but their file stays on disk, so the
                        // next scan loads them again.
                        array[num] = (string)entry.getKey();
                        num = num + 1;
                        batchRequest2.verboseERROR(new java.lang.StringBuilder().append("Falha ao tentar processar: '").append(array[num - 1]).append("'.").toString());
                    }
                }
                for (int i = 0; i < num; i++)
                {
                    BatchRequest.listQueue.remove(array[i]);
                }
                if (num > 0)
                {
                    println(new java.lang.StringBuilder().append("BatchRequest| Arquivos em espera: ").append(BatchRequest.listQueue.size()).toString());
                }
                // Returns the number of requests still pending, which covers the waiting,
                // processing and ignored ones.
                return BatchRequest.listQueue.size();
            }
        }

        public static BatchRequest put(com.zaldera.utils.Verbosity v, string str)
        {
            lock (ClassLiteral<BatchRequest>.Value)
            {
                // Files already queued are returned as they are, so rescanning the folder every
                // cycle does not reload or reset a request that is in progress.
                BatchRequest byFilename = getByFilename(str);
                if (byFilename != null)
                {
                    return byFilename;
                }
                org.json.simple.JSONArray jSONArray = com.zaldera.utils.Util.loadJSONArrayFile(v, str);
                // A file that cannot be loaded is not queued. It is tried again on the next folder
                // scan.
                if (jSONArray == null)
                {
                    return null;
                }
                // Names and badges are normalised once, before the request becomes visible to
                // workers.
                cleanASCII(jSONArray);
                byFilename = new BatchRequest(str, jSONArray);
                BatchRequest.listQueue.put(str, byFilename);
                return byFilename;
            }
        }

        public static BatchRequest getByNro(string str1, string str2)
        {
            lock (ClassLiteral<BatchRequest>.Value)
            {
                if (BatchRequest.listQueue == null)
                {
                    return null;
                }
                for (java.util.Iterator iterator = BatchRequest.listQueue.entrySet().iterator(); iterator.hasNext();)
                {
                    java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                    BatchRequest batchRequest = (BatchRequest)entry.getValue();
                    BatchRequest batchRequest2 = batchRequest;
                    // Only waiting requests are considered. An empty reader number matches any
                    // reader; otherwise the reader number must match exactly.
                    if (batchRequest2.state != State.WAITING || (!java.lang.String.instancehelper_equals(str1, "") && !java.lang.String.instancehelper_equals(batchRequest2.nro, str1)))
                    {
                        continue;
                    }

                    // The name fragment must occur after the first character of the file name,
                    // because position 0 does not count.
                    if (java.lang.String.instancehelper_indexOf(batchRequest2.filename, str2) > 0)
                    {
                        // The state is switched while the class lock is held, so two callers
                        // cannot claim the same file.
                        batchRequest2.state = State.PROCESSING;
                        return batchRequest2;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Java-style enum holding the lifecycle of a queued file. WAITING moves to PROCESSING when
        /// a worker claims it, and clean drops DONE and FAIL.
        /// </summary>
        [System.Serializable]
        public sealed class State : java.lang.Enum
        {
            internal static State waiting;

            internal static State processing;

            internal static State done;

            internal static State fail;

            internal static State ignore;

            private static State[] allValues;

            private State(string str1, int i)
                : base(str1, i)
            {
            }

            public static State WAITING
            {
                get
                {
                    return waiting;
                }
            }

            public static State PROCESSING
            {
                get
                {
                    return processing;
                }
            }

            public static State DONE
            {
                get
                {
                    return done;
                }
            }

            public static State FAIL
            {
                get
                {
                    return fail;
                }
            }

            public static State IGNORE
            {
                get
                {
                    return ignore;
                }
            }

            public static State[] values()
            {
                return (State[])allValues.Clone();
            }

            public static State valueOf(string obj)
            {
                return (State)java.lang.Enum.valueOf(ClassLiteral<State>.Value, obj);
            }

            static State()
            {
                waiting = new State("WAITING", 0);
                processing = new State("PROCESSING", 1);
                done = new State("DONE", 2);
                fail = new State("FAIL", 3);
                ignore = new State("IGNORE", 4);
                allValues = new State[5]
                {
                    waiting,
                    processing,
                    done,
                    fail,
                    ignore
                };
            }
        }

        /// <summary>
        /// Runs for each object visited by the JSON walk and normalises name and badge. It always
        /// returns 0.
        /// </summary>
        internal sealed class AsciiCleaner : java.lang.Object, com.zaldera.utils.IfaceJSONIter
        {
            internal AsciiCleaner()
            {
            }

            public int perform(org.json.simple.JSONObject b, object[] array, int[] array2)
            {
                if (b.containsKey("nome") && b.get("nome") != null)
                {
                    string original = java.lang.Object.instancehelper_toString(b.get("nome"));
                    // Drops every non-ASCII character, every tab and each pair of spaces. For
                    // example, "José  Silva" becomes "JosSilva"; a run of three spaces leaves one.
                    b.put("nome", java.lang.String.instancehelper_replaceAll(original, "([^\\p{ASCII}]|\t|(  ))", ""));
                }
                else
                {
                    // A missing or null name becomes an empty string, so later readers of "nome"
                    // never see null.
                    b.put("nome", "");
                }
                if (b.containsKey("nro_cartao"))
                {
                    addCracha(b);
                }
                return 0;
            }
        }
    }
}
