/*
 * Supervises device worker threads described by JSON files found under a "log" directory. run
 * loops forever; each pass scans for .json files, where FilePerformer collects reader configs
 * through performConfig and queues batch files in BatchRequest. It then purges finished batches
 * and starts a thread for each reader that has no live thread named after its "nro". Global
 * settings live in a static map set by getInstance, which must run before run, getConfigValue or
 * getIntValue. Those settings are copied into each reader's config before a device is created, and
 * a single shared instance is kept.
 */
using com.zaldera.utils;
using org.json.simple;
using org.json.simple.parser;

namespace com.zaldera.ifponto
{
    public class DeviceManager : Verbosity, java.lang.Runnable
    {
        /// <summary>
        /// Global settings from getInstance; run copies every entry into each reader config,
        /// overriding reader keys of the same name.
        /// </summary>
        protected internal static java.util.HashMap config;

        private static IfaceDevice deviceLauncher;

        private static DeviceManager dm;

        /// <summary>
        /// Parses one reader config file and appends it to jsona if it has "nro" and READERS is
        /// either empty or lists that nro exactly. READERS is split on "," without trimming, so "1,
        /// 2" does not match "2". Always returns 0; on a JSON syntax error it logs the position and
        /// skips the file.
        /// </summary>
        public virtual int performConfig(string filename, org.json.simple.JSONArray jsona)
        {
            org.json.simple.parser.JSONParser parser = new org.json.simple.parser.JSONParser();
            try
            {
                java.io.FileReader fileReader = new java.io.FileReader(filename);
                JSONObject readerConfig;
                try
                {
                    readerConfig = (JSONObject)parser.parse(fileReader);
                }
                finally
                {
                    // The finally block closes the file even when parsing throws.
                    fileReader.close();
                }
                if (!readerConfig.containsKey("nro"))
                {
                    return 0;
                }
                string nro = java.lang.Object.instancehelper_toString(readerConfig.get("nro"));
                string configValue = getConfigValue("READERS");
                if (java.lang.String.instancehelper_length(configValue) <= 0)
                {
                    jsona.add(readerConfig);
                }
                else
                {
                    string[] readers = java.lang.String.instancehelper_split(configValue, ",");
                    for (int i = 0; i < readers.Length; i++)
                    {
                        string reader = readers[i];
                        if (!java.lang.String.instancehelper_equals(nro, reader))
                        {
                            continue;
                        }
                        jsona.add(readerConfig);
                        return 0;
                    }
                    verboseDEBUG(new java.lang.StringBuilder().append("Ignora leitor: ").append(nro).toString());
                }
                return 0;
            }
            catch (ParseException parseException)
            {
                verboseWARN(new java.lang.StringBuilder().append(filename).append(" - Erro em ").append(parseException.getPosition()).toString());
                return 0;
            }
        }

        private DeviceManager(int level): base(level)
        {
        }

        public static string getConfigValue(string key)
        {
            return java.lang.String.instancehelper_toString((string)config.get(key));
        }

        /// <summary>
        /// Looks for a running thread whose name equals the reader's nro, which is how run names
        /// device threads. The array gets 10 spare slots because threads may start between
        /// activeCount and enumerate, and enumerate drops any that do not fit. A config without
        /// "nro" counts as alive, so run never launches it.
        /// </summary>
        public virtual bool isAlive(org.json.simple.JSONObject jsono)
        {
            int count = java.lang.Thread.activeCount();
            java.lang.Thread[] threads = new java.lang.Thread[count + 10];
            int listed = java.lang.Thread.enumerate(threads);
            object nro = jsono.get("nro");
            if (nro == null)
            {
                verboseWARN("JSON invalido: campo 'nro' nao encontrado.");
                return true;
            }
            for (int i = 0; i < listed; i++)
            {
                java.lang.Thread thread = threads[i];
                if (java.lang.String.instancehelper_equals(thread.getName(), java.lang.Object.instancehelper_toString(nro)))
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

        /// <summary>
        /// Creates the singleton on first use. Every call with a non-null map replaces the launcher
        /// and config and resets the level, while a null map returns null and changes nothing.
        /// </summary>
        public static DeviceManager getInstance(IfaceDevice launcher, int level, java.util.HashMap hm)
        {
            if (hm == null)
            {
                return null;
            }
            if (DeviceManager.dm == null)
            {
                DeviceManager.dm = new DeviceManager(level);
            }
            DeviceManager.deviceLauncher = launcher;
            config = hm;
            DeviceManager.dm.setLevel(level);
            return DeviceManager.dm;
        }

        public virtual void run()
        {
            org.json.simple.parser.JSONParser parser = new org.json.simple.parser.JSONParser();
            while (true)
            {
                if (deviceLauncher == null)
                {
                    verboseFATAL("Manager fail: device indefinido.");
                    break;
                }
                try
                {
                    // Each pass starts with fresh collections, so readers are rediscovered from
                    // disk every cycle.
                    FiledirIter filedirIter = new FiledirIter("log");
                    JSONArray readers = new JSONArray();
                    FilePerformer performer = new FilePerformer(this);
                    filedirIter.perform(performer, "", ".json", readers);
                    BatchRequest.clean();
                    for (java.util.Iterator iterator = readers.iterator(); iterator.hasNext();)
                    {
                        org.json.simple.JSONObject reader = (org.json.simple.JSONObject)iterator.next();
                        // Skips readers whose device thread is still running, so a reader is not
                        // started again while its thread lives.
                        if (isAlive(reader))
                        {
                            continue;
                        }
                        for (java.util.Iterator iterator2 = config.entrySet().iterator(); iterator2.hasNext();)
                        {
                            java.util.Map.Entry entry = (java.util.Map.Entry)iterator2.next();
                            reader.put(entry.getKey(), entry.getValue());
                        }
                        reader.put("verbosity", java.lang.Integer.valueOf(DeviceManager.dm.getLevel()));
                        // Serializing and reparsing yields a separate JSONObject, so the device
                        // does not share the object that was built here.
                        org.json.simple.JSONObject readerConfig = (org.json.simple.JSONObject)parser.parse(reader.toString());
                        verboseDEBUG(readerConfig.toString());
                        Device device = DeviceManager.deviceLauncher.getNewDevice(readerConfig);
                        if (device == null)
                        {
                            continue;
                        }
                        dm.verboseDEBUG(new java.lang.StringBuilder().append("Start: ").append(device.getNro()).toString());
                        // Naming the thread after the nro is what lets isAlive find it on the next
                        // pass.
                        java.lang.Thread thread = new java.lang.Thread(device, device.getNro());
                        thread.start();
                    }
                    // The sleep only follows a full pass. A ParseException above jumps past it to
                    // the catch, so the loop restarts at once, while an interrupt during the sleep
                    // ends the loop.
                    java.lang.Thread.sleep(30000L);
                    continue;
                }
                catch (java.lang.InterruptedException ex)
                {
                    verboseFATAL(new java.lang.StringBuilder().append("thread fail: ").append(java.lang.Throwable.instancehelper_getMessage(ex)).toString());
                    break;
                }
                catch (ParseException ex)
                {
                    verboseFATAL(java.lang.Throwable.instancehelper_getMessage(ex));
                }
            }
        }

        internal class FilePerformer : java.lang.Object, IfaceFilePerform
        {
            internal DeviceManager manager;

            internal FilePerformer(DeviceManager manager)
            {
                this.manager = manager;
            }

            /// <summary>
            /// Called for each scanned file, with the current pass's readers array passed as obj.
            /// </summary>
            public virtual int filePerform(string filename, object obj)
            {
                org.json.simple.JSONArray readers = (org.json.simple.JSONArray)obj;
                string[] prefixes = new string[3]
                {
                    "list_",
                    "bio_",
                    "prebio_"
                };
                // As with the prefix checks, indexOf > 0 ignores a match at the very start of the
                // path.
                if (java.lang.String.instancehelper_indexOf(filename, "config_") > 0)
                {
                    manager.performConfig(filename, readers);
                }
                // The prefixes are not exclusive: "log/prebio_7.json" contains both "bio_" and
                // "prebio_", so put runs twice and the second call returns the request already
                // queued.
                for (int i = 0; i < prefixes.Length; i++)
                {
                    string prefix = prefixes[i];
                    if (java.lang.String.instancehelper_indexOf(filename, prefix) > 0)
                    {
                        BatchRequest.put(manager, filename);
                    }
                }
                return 0;
            }
        }
    }
}
