/*
 * Keeps a process-wide queue of JSON batch files, keyed by file name, that device workers claim
 * and that are deleted from disk once done. put loads a file into a JSONArray, strips each
 * person's name of non-ASCII characters, tabs and double spaces, derives a "cracha" card number,
 * and queues it as WAITING. getByNro hands a WAITING request to one caller and marks it
 * PROCESSING. Once a request's state becomes DONE or FAIL, clean drops it from the queue, and it
 * deletes the file only for DONE. The static methods that touch the queue all lock the
 * BatchRequest class object, so their checks and updates do not interleave.
 */
using ikvm.@internal;
using java.io;
using java.lang;
using java.util;
using org.json.simple;


namespace com.zaldera.ifponto
{
    public class BatchRequest : com.zaldera.utils.Verbosity
    {
        /// <summary>
        /// Shared map from file name to BatchRequest; it stays null until the first request is
        /// constructed, which is why every reader checks for null first.
        /// </summary>
        public static java.util.HashMap listQueue;
        public string filename;
        public org.json.simple.JSONArray json;
        /// <summary>
        /// Second "_"-separated field of the file name, which getByNro compares against a device
        /// number.
        /// </summary>
        public string nro;
        public long start;
        /// <summary>
        /// Starts WAITING, becomes PROCESSING when getByNro claims the request, and clean removes
        /// the entry once it is DONE or FAIL.
        /// </summary>
        public BatchRequest.State state;

        /// <summary>
        /// Hands the array to Util.jsonIter with an AsciiCleaner, whose perform rewrites each
        /// person object it receives in place.
        /// </summary>
        public static void cleanASCII(org.json.simple.JSONArray jsona)
        {
            BatchRequest.AsciiCleaner cleaner = new BatchRequest.AsciiCleaner();
            com.zaldera.utils.Util.jsonIter(jsona, cleaner, null, null);
        }

        /// <summary>
        /// Sets "cracha" to the "nro" of the first card that is active (no "ativo" key, or "ativo"
        /// not "0") and has a "nro", else "0". For example, cards [{ativo:0,nro:11},{nro:22}] give
        /// "22". "nro_cartao" must hold a JSONArray of objects or the casts throw.
        /// </summary>
        private static void addCracha(org.json.simple.JSONObject person)
        {
            JSONArray cards = (JSONArray)person.get("nro_cartao");
            string cracha = "0";
            for (java.util.Iterator iterator = cards.iterator(); iterator.hasNext();)
            {
                JSONObject card = (JSONObject)iterator.next();
                if (!card.containsKey("ativo") || !java.lang.String.instancehelper_equals(java.lang.Object.instancehelper_toString(card.get("ativo")), "0"))
                {
                    if (card.containsKey("nro"))
                    {
                        cracha = java.lang.Object.instancehelper_toString(card.get("nro"));
                        break;
                    }
                }
            }
            person.put("cracha", cracha);
        }

        private static BatchRequest getByFilename(string filename)
        {
            // Callers such as put already hold this lock; C# monitors are re-entrant, so taking it
            // again does not block.
            lock (ClassLiteral<BatchRequest>.Value)
            {
                if (BatchRequest.listQueue == null)
                {
                    return null;
                }
                for (java.util.Iterator iterator = BatchRequest.listQueue.entrySet().iterator(); iterator.hasNext();)
                {
                    java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                    if (java.lang.String.instancehelper_equals((string)entry.getKey(), filename))
                    {
                        return (BatchRequest)entry.getValue();
                    }
                }
                return null;
            }
        }

        public BatchRequest(string filename, org.json.simple.JSONArray jsona)
        {
            start = 0L;
            state = State.WAITING;
            // A limit of 5 keeps at most five pieces, and parts[1] is the text after the first
            // underscore: "log/list_123_a.json" gives nro "123". A name without "_" splits into
            // one piece, and parts[1] then throws.
            string[] parts = java.lang.String.instancehelper_split(filename, "_", 5);
            this.filename = filename;
            json = jsona;
            nro = parts[1];
            // Lazily creates the shared map; put calls this constructor while holding the class
            // lock.
            if (BatchRequest.listQueue == null)
            {
                BatchRequest.listQueue = new java.util.HashMap();
            }
        }

        /// <summary>
        /// Drops DONE and FAIL entries and returns how many requests remain queued. Keys are
        /// gathered first and removed after the loop, because removing from a HashMap while
        /// iterating its entry set invalidates the iterator. The keys array is sized to the whole
        /// map, so it can hold every entry if all of them are finished.
        /// </summary>
        public static int clean()
        {
            lock (ClassLiteral<BatchRequest>.Value)
            {
                int count = 0;
                if (BatchRequest.listQueue == null)
                {
                    return 0;
                }
                string[] keys = new string[BatchRequest.listQueue.size()];
                for (java.util.Iterator iterator = BatchRequest.listQueue.entrySet().iterator(); iterator.hasNext();)
                {
                    java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                    BatchRequest request = (BatchRequest)entry.getValue();
                    if (request.state == State.DONE)
                    {
                        string filename = (string)entry.getKey();
                        request.verboseINFO(new java.lang.StringBuilder().append(filename).append(" processado.").toString());
                        // Only DONE files are deleted from disk, and a FAIL entry leaves its file
                        // in place. A failed delete is only logged, and the entry is still removed
                        // from the queue.
                        java.io.File file = new java.io.File(filename);
                        if (file.delete())
                        {
                            request.verboseINFO(new java.lang.StringBuilder().append(filename).append(" removido.").toString());
                        }
                        else
                        {
                            request.verboseERROR(new java.lang.StringBuilder().append("Falha ao tentar remover: ").append(filename).toString());
                        }
                        keys[count] = filename;
                        count = count + 1;
                    }
                    else if (request.state == State.FAIL)
                    {
                        keys[count] = (string)entry.getKey();
                        count = count + 1;
                        request.verboseERROR(new java.lang.StringBuilder().append("Falha ao tentar processar: '").append(keys[count - 1]).append("'.").toString());
                    }
                }
                for (int i = 0; i < count; i++)
                {
                    BatchRequest.listQueue.remove(keys[i]);
                }
                if (count > 0)
                {
                    println(new java.lang.StringBuilder().append("BatchRequest| Arquivos em espera: ").append(BatchRequest.listQueue.size()).toString());
                }
                return BatchRequest.listQueue.size();
            }
        }

        /// <summary>
        /// Returns the already queued request for this file, so repeated directory scans do not
        /// reload it. Otherwise it loads, cleans and queues the file. When Util.loadJSONArrayFile
        /// returns null, nothing is queued and null is returned.
        /// </summary>
        public static BatchRequest put(com.zaldera.utils.Verbosity v, string filename)
        {
            lock (ClassLiteral<BatchRequest>.Value)
            {
                BatchRequest request = getByFilename(filename);
                if (request != null)
                {
                    return request;
                }
                org.json.simple.JSONArray json = com.zaldera.utils.Util.loadJSONArrayFile(v, filename);
                if (json == null)
                {
                    return null;
                }
                cleanASCII(json);
                request = new BatchRequest(filename, json);
                BatchRequest.listQueue.put(filename, request);
                return request;
            }
        }

        /// <summary>
        /// Claims the first WAITING request, in HashMap order, whose nro equals nro (or any nro
        /// when nro is "") and whose file name contains prefix. It sets the request to PROCESSING
        /// under the lock, so two callers cannot receive the same request.
        /// </summary>
        public static BatchRequest getByNro(string nro, string prefix)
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
                    BatchRequest request = (BatchRequest)entry.getValue();
                    if (request.state != State.WAITING || (!java.lang.String.instancehelper_equals(nro, "") && !java.lang.String.instancehelper_equals(request.nro, nro)))
                    {
                        continue;
                    }

                    // indexOf > 0 rejects a match at position 0, so a bare "list_5_x.json" is
                    // skipped while "log/list_5_x.json" matches.
                    if (java.lang.String.instancehelper_indexOf(request.filename, prefix) > 0)
                    {
                        request.state = State.PROCESSING;
                        return request;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Java-style enum: each constant is created once in the static constructor, so the ==
        /// comparisons in clean and getByNro are valid.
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

            private State(string name, int ordinal)
                : base(name, ordinal)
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

            /// <summary>
            /// Returns a copy, so callers cannot alter the shared constants array.
            /// </summary>
            public static State[] values()
            {
                return (State[])allValues.Clone();
            }

            public static State valueOf(string name)
            {
                return (State)java.lang.Enum.valueOf(ClassLiteral<State>.Value, name);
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

        internal sealed class AsciiCleaner : java.lang.Object, com.zaldera.utils.IfaceJSONIter
        {
            internal AsciiCleaner()
            {
            }

            /// <summary>
            /// Called for each person object; it normalises the name and, when cards are present,
            /// derives "cracha".
            /// </summary>
            public int perform(org.json.simple.JSONObject person, object[] args, int[] aux)
            {
                if (person.containsKey("nome") && person.get("nome") != null)
                {
                    string original = java.lang.Object.instancehelper_toString(person.get("nome"));
                    // The pattern removes every non-ASCII character, every tab and each pair of
                    // adjacent spaces: "Ana  Lu\tz" becomes "AnaLuz", and three spaces shrink to
                    // one.
                    person.put("nome", java.lang.String.instancehelper_replaceAll(original, "([^\\p{ASCII}]|\t|(  ))", ""));
                }
                else
                {
                    // A missing or null name becomes "", so later readers always find a string.
                    person.put("nome", "");
                }
                if (person.containsKey("nro_cartao"))
                {
                    addCracha(person);
                }
                return 0;
            }
        }
    }
}
