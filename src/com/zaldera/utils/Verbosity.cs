/*
 * Formats log lines tagged with the runtime class name and an instance id. Each line goes to the
 * console when the instance level allows it, and to every connected TCP client regardless of
 * level. serverRun binds a server socket, creates the shared clients map, and then blocks the
 * calling thread while it accepts connections. It registers each connection under the class lock.
 * verboseAll takes that same lock to write each line to every client, and it drops clients whose
 * write fails. Until serverRun has bound a socket, clients is null and broadcasting sends nothing;
 * enableFileOutput redirects the process's standard output and error to an appended file.
 */
using System;

namespace com.zaldera.utils
{
    public abstract partial class Verbosity : java.lang.Object
    {
        /// <summary>
        /// Shared by all instances. While it is set, serverRun returns at once without opening
        /// another socket.
        /// </summary>
        private static java.net.ServerSocket ssock;

        /// <summary>
        /// Maps each connected client socket to the stream verboseAll writes to; serverRun adds
        /// entries and verboseAll removes failed ones, both while holding the Verbosity class lock.
        /// </summary>
        [IKVM.Attributes.Signature("Ljava/util/HashMap<Ljava/net/Socket;Ljava/io/DataOutputStream;>;")]
        public static java.util.HashMap clients;

        private static bool enableFileLog = false;

        /// <summary>
        /// Console threshold: a message of level L is printed only when this is at least L. Both
        /// constructors overwrite this initial 0.
        /// </summary>
        private int verbosity = 0;
        /// <summary>
        /// Placed between bars in every line, so the default empty id gives "|a.B|| msg".
        /// </summary>
        private string id = "";

        /// <summary>
        /// Appends a newline and passes the text to verboseC; if that throws UnsatisfiedLinkError,
        /// prints "date|str" to System.out instead, using the date taken before the attempt.
        /// </summary>
        protected internal static void println(global::System.String str)
        {
            global::java.util.Date date = new global::java.util.Date();
            try
            {
                verboseC(new global::java.lang.StringBuilder().append(str).append("\n").toString());
            }
            catch (global::java.lang.UnsatisfiedLinkError)
            {
                global::java.lang.System.@out.print(new global::java.lang.StringBuilder().append(date).append("|").toString());
                global::java.lang.System.@out.println(str);
            }
        }

        /// <summary>
        /// Returns the number of entries visited in this pass, including any removed after a failed
        /// write, or 0 when serverRun has not yet created the map.
        /// </summary>
        private static int verboseAll(global::System.String message)
        {
            // Same lock serverRun holds while putting new clients, so the iteration below does not
            // run alongside a put.
            lock (global::ikvm.@internal.ClassLiteral<Verbosity>.Value)
            {
                bool failed = false;
                int count = 0;
                if (clients == null)
                {
                    return 0;
                }
                global::java.util.Iterator iterator = clients.entrySet().iterator();
                while (iterator.hasNext())
                {
                    global::java.util.Map.Entry entry = (global::java.util.Map.Entry)iterator.next();
                    global::java.net.Socket socket = (global::java.net.Socket)entry.getKey();
                    global::java.io.DataOutputStream dataOutputStream = (global::java.io.DataOutputStream)entry.getValue();
                    try
                    {
                        // writeBytes keeps only the low eight bits of each char; every line ends
                        // with CRLF.
                        dataOutputStream.writeBytes(message);
                        dataOutputStream.writeBytes("\r\n");
                        dataOutputStream.flush();
                    }
                    catch (global::java.io.IOException)
                    {
                        failed = true;
                    }
                    if (failed)
                    {
                        // Close errors are swallowed; if a close throws, remove is skipped and the
                        // entry stays in the map for the next pass.
                        try
                        {
                            dataOutputStream.close();
                            socket.close();
                            // Removing through the iterator keeps the ongoing iteration valid.
                            iterator.remove();
                            println(new global::java.lang.StringBuilder().append("Client closed. Total: ").append(clients.size()).toString());
                        }
                        catch (global::java.io.IOException)
                        {
                        }
                        // Cleared so the next client is not treated as failed.
                        failed = false;
                    }
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Builds "|&lt;runtime class name&gt;|&lt;id&gt;| &lt;message&gt;". For example, class a.B
        /// with id "x" and message "up" gives "|a.B|x| up". The console gets it only when the
        /// instance level is at least level, but network clients get every message whatever the level.
        /// Returns the formatted length, newline not counted.
        /// </summary>
        private int verbose_in(global::System.String message, int level)
        {
            string name = this.getClass().getName();
            string line = new global::java.lang.StringBuilder().append("|").append(name).append("|").append(id).append("| ").append(message).toString();
            int length = line.Length;
            if (verbosity >= level)
            {
                println(line);
            }
            verboseAll(line);
            return length;
        }

        /// <summary>
        /// Probes the port by binding and closing at once; on failure it prints a message and
        /// returns false.
        /// </summary>
        public static bool checkPort(int port)
        {
            try
            {
                global::java.net.ServerSocket serverSocket = new global::java.net.ServerSocket(port);
                serverSocket.close();
            }
            catch (global::java.io.IOException)
            {
                Verbosity.println(new global::java.lang.StringBuilder().append("(Verbosity) Porta indisponivel: ").append(port).toString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Default level 4 shows FATAL through INFO and hides DEBUG (5).
        /// </summary>
        public Verbosity()
        {
            this.verbosity = 4;
        }

        public Verbosity(int level)
        {
            this.verbosity = level;
        }

        /// <summary>
        /// Level 0 is shown for any level of 0 or more; levels then rise from FATAL 1 to DEBUG 5,
        /// and a negative level silences the console entirely.
        /// </summary>
        public virtual int verbose(global::System.String str)
        {
            return this.verbose_in(str, 0);
        }

        public virtual int verboseFATAL(global::System.String str)
        {
            return this.verbose_in(str, 1);
        }

        public virtual int verboseERROR(global::System.String str)
        {
            return this.verbose_in(str, 2);
        }

        public virtual int verboseWARN(global::System.String str)
        {
            return this.verbose_in(str, 3);
        }

        public virtual int verboseINFO(global::System.String str)
        {
            return this.verbose_in(str, 4);
        }

        public virtual int verboseDEBUG(global::System.String str)
        {
            return this.verbose_in(str, 5);
        }

        public virtual int getLevel()
        {
            return this.verbosity;
        }

        public virtual void setLevel(int level)
        {
            this.verbosity = level;
        }

        public virtual void setId(global::System.String str)
        {
            this.id = str;
        }

        /// <summary>
        /// Creates the file if missing and opens it in append mode, then routes System.out and
        /// System.err to it, so the fallback branch of println writes there. If creating or opening
        /// the file throws, the exception is swallowed and the streams stay unchanged.
        /// </summary>
        public static void enableFileOutput(global::System.String str)
        {
            try
            {
                try
                {
                    global::java.io.File file = new global::java.io.File(str);
                    if (!file.exists())
                    {
                        file.createNewFile();
                    }
                    global::java.io.PrintStream printStream = new global::java.io.PrintStream(new global::java.io.FileOutputStream(str, true));
                    global::java.lang.System.setOut(printStream);
                    global::java.lang.System.setErr(printStream);
                    Verbosity.enableFileLog = true;
                }
                catch (global::java.io.FileNotFoundException)
                {
                }
            }
            catch (global::java.io.IOException)
            {
            }
        }

        public static bool serverRun(int port)
        {
            int running = 1;
            if (Verbosity.ssock != null)
            {
                return true;
            }
            if (Verbosity.checkPort(port))
            {
                try
                {
                    Verbosity.ssock = new global::java.net.ServerSocket(port);
                }
                catch (global::java.io.IOException)
                {
                    Verbosity.println(new global::java.lang.StringBuilder().append("(Verbosity) Falha ao tentar abrir porta: ").append(port).toString());
                    return false;
                }
            }
            else
            {
                Verbosity.println(new global::java.lang.StringBuilder().append("(Verbosity) Falha ao tentar abrir porta: ").append(port).toString());
                return false;
            }
            // A fresh map is made only after the bind succeeds.
            Verbosity.clients = new global::java.util.HashMap();
            Verbosity.println(new global::java.lang.StringBuilder().append("(Verbosity) Server running on port: ").append(port).toString());
            // running is only a loop flag. It is cleared when accept fails, which ends the loop and
            // closes the server socket.
            while (running != 0)
            {
                try
                {
                    global::java.net.Socket socket = Verbosity.ssock.accept();
                    // The lock covers only the put; the size printed below is read outside it.
                    lock (global::ikvm.@internal.ClassLiteral<Verbosity>.Value)
                    {
                        Verbosity.clients.put(socket, new global::java.io.DataOutputStream(socket.getOutputStream()));
                    }
                    Verbosity.println(new global::java.lang.StringBuilder().append("Client connected. Total: ").append(Verbosity.clients.size()).toString());
                }
                catch (global::java.io.IOException)
                {
                    Verbosity.println("(Verbosity) Falha socket.");
                    running = 0;
                }
            }
            try
            {
                // Clearing ssock afterwards lets a later serverRun bind again; connected clients
                // are not closed here and stay in the map.
                Verbosity.ssock.close();
            }
            catch (global::java.io.IOException)
            {
            }
            Verbosity.ssock = null;
            return true;
        }
    }
}
