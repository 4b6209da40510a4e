using com.zaldera.utils;
using org.json.simple;
using org.json.simple.parser;

namespace com.zaldera.ifponto
{
    public class DeviceManager : Verbosity, java.lang.Runnable
    {
        protected internal static java.util.HashMap config;

        private static IfaceDevice deviceLauncher;

        private static DeviceManager dm;

        public virtual int performConfig(string filename, org.json.simple.JSONArray jsona)
        {
            org.json.simple.parser.JSONParser jSONParser = new org.json.simple.parser.JSONParser();
            try
            {
                java.io.FileReader fileReader = new java.io.FileReader(filename);
                JSONObject jSONObject;
                try
                {
                    jSONObject = (JSONObject)jSONParser.parse(fileReader);
                }
                finally
                {
                    fileReader.close();
                }
                JSONObject jSONObject2 = jSONObject;
                if (!jSONObject2.containsKey("nro"))
                {
                    // A config file without "nro" is silently skipped.
                    return 0;
                }
                string text = java.lang.Object.instancehelper_toString(jSONObject2.get("nro"));
                string configValue = getConfigValue("READERS");
                // An empty READERS setting accepts every reader. Otherwise only readers whose
                // number exactly matches one comma-separated entry are started; no spaces are
                // trimmed.
                if (java.lang.String.instancehelper_length(configValue) <= 0)
                {
                    jsona.add(jSONObject2);
                }
                else
                {
                    string[] array = java.lang.String.instancehelper_split(configValue, ",");
                    int num = array.Length;
                    for (int i = 0; i < num; i++)
                    {
                        string b = array[i];
                        if (!java.lang.String.instancehelper_equals(text, b))
                        {
                            continue;
                        }
                        jsona.add(jSONObject2);
                        return 0;
                    }
                    verboseDEBUG(new java.lang.StringBuilder().append("Ignora leitor: ").append(text).toString());
                }
                return 0;
            }
            catch (ParseException parseException)
            {
                // A malformed config file only logs a warning, so one bad file does not stop the
                // scan of the others.
                verboseWARN(new java.lang.StringBuilder().append(filename).append(" - Erro em ").append(parseException.getPosition()).toString());
                return 0;
            }
        }

        private DeviceManager(int b): base(b)
        {
        }

        public static string getConfigValue(string key)
        {
            return java.lang.String.instancehelper_toString((string)config.get(key));
        }

        public virtual bool isAlive(org.json.simple.JSONObject jsono)
        {
            int num = java.lang.Thread.activeCount();
            // Ten extra slots cover threads started between activeCount and enumerate. Threads
            // beyond the array are not listed.
            java.lang.Thread[] array = new java.lang.Thread[num + 10];
            int num2 = java.lang.Thread.enumerate(array);
            object obj = jsono.get("nro");
            if (obj == null)
            {
                // Reporting an entry without "nro" as alive stops any worker from being started
                // for it.
                verboseWARN("JSON invalido: campo 'nro' nao encontrado.");
                return true;
            }
            for (int i = 0; i < num2; i++)
            {
                java.lang.Thread value = array[i];
                // Worker threads are named after the reader number at start, so a live thread with
                // that name means the reader is already running.
                if (java.lang.String.instancehelper_equals(value.getName(), java.lang.Object.instancehelper_toString(obj)))
                {
                    return true;
                }
            }
            return false;
        }

        public static int getIntValue(string key)
        {
            return Getopts.getIntValue(config, key);
        }

        public static DeviceManager getInstance(IfaceDevice id, int i, java.util.HashMap hm)
        {
            if (hm == null)
            {
                return null;
            }
            // Singleton: later calls reuse the first instance but replace its launcher, config and
            // level.
            if (DeviceManager.dm == null)
            {
                DeviceManager.dm = new DeviceManager(i);
            }
            DeviceManager.deviceLauncher = id;
            config = hm;
            DeviceManager.dm.setLevel(i);
            return DeviceManager.dm;
        }

        public virtual void run()
        {
            org.json.simple.parser.JSONParser jSONParser = new org.json.simple.parser.JSONParser();
            while (true)
            {
                if (deviceLauncher == null)
                {
                    verboseFATAL("Manager fail: device indefinido.");
                    break;
                }
                try
                {
                    FiledirIter filedirIter = new FiledirIter("log");
                    JSONArray jSONArray = new JSONArray();
                    FilePerformer p = new FilePerformer(this);
                    // Each scan rebuilds the reader list, queues batch files and then purges
                    // finished or failed requests before any workers are started.
                    filedirIter.perform(p, "", ".json", jSONArray);
                    BatchRequest.clean();
                    for (java.util.Iterator iterator = jSONArray.iterator(); iterator.hasNext();)
                    {
                        org.json.simple.JSONObject j = (org.json.simple.JSONObject)iterator.next();
                        if (isAlive(j))
                        {
                            continue;
                        }
                        for (java.util.Iterator iterator2 = config.entrySet().iterator(); iterator2.hasNext();)
                        {
                            java.util.Map.Entry entry2 = (java.util.Map.Entry)iterator2.next();
                            // Global settings are copied into each reader entry and overwrite keys
                            // of the same name from the reader file.
                            j.put(entry2.getKey(), entry2.getValue());
                        }
                        j.put("verbosity", java.lang.Integer.valueOf(DeviceManager.dm.getLevel()));
                        // The entry is reparsed from its text so that each device gets its own
                        // copy, not shared with this loop.
                        org.json.simple.JSONObject obj = (org.json.simple.JSONObject)jSONParser.parse(j.toString());
                        verboseDEBUG(obj.toString());
                        Device device = DeviceManager.deviceLauncher.getNewDevice(obj);
                        Device device2 = device;
                        if (device2 == null)
                        {
                            continue;
                        }
                        dm.verboseDEBUG(new java.lang.StringBuilder().append("Start: ").append(device2.getNro()).toString());
                        java.lang.Thread thread = new java.lang.Thread((java.lang.Runnable)device, device2.getNro());
                        thread.start();
                    }
                    // Rescans every 30 seconds. An interrupt ends the manager, while a parse error
                    // only skips to the next cycle without sleeping.
                    java.lang.Thread.sleep(30000L);
                    continue;
                }
                catch (java.lang.InterruptedException throwable)
                {
                    verboseFATAL(new java.lang.StringBuilder().append("thread fail: ").append(java.lang.Throwable.instancehelper_getMessage(throwable)).toString());
                    break;
                }
                catch (ParseException t4)
                {
                    verboseFATAL(java.lang.Throwable.instancehelper_getMessage(t4));
                }
            }
        }

        internal class FilePerformer : java.lang.Object, IfaceFilePerform
        {
            internal DeviceManager manager;

            internal FilePerformer(DeviceManager obj)
            {
                manager = obj;
            }

            public virtual int filePerform(string filename, object obj)
            {
                org.json.simple.JSONArray size = (org.json.simple.JSONArray)obj;
                string[] array = new string[3]
                {
                    "list_",
                    "bio_",
                    "prebio_"
                };
                // Matches only after the first character, so a name that begins with "config_" is
                // not taken.
                if (java.lang.String.instancehelper_indexOf(filename, "config_") > 0)
                {
                    manager.performConfig(filename, size);
                }
                string[] array2 = array;
                int num = array2.Length;
                // A name matching more than one prefix is offered more than once; put returns the
                // existing request, so it is queued only once.
                for (int i = 0; i < num; i++)
                {
                    string index = array2[i];
                    if (java.lang.String.instancehelper_indexOf(filename, index) > 0)
                    {
                        BatchRequest.put(manager, filename);
                    }
                }
                return 0;
            }
        }
    }
}
