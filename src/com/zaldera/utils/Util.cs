/*
 * Provides helpers that read and write JSON files with the json-simple parser, format Unix
 * timestamps, join strings, build URLs and walk a JSONArray through a callback. It also provides a
 * directory walker that hands matching file names to a callback, oldest modification first.
 * jsonIter and FiledirIter.perform work the same way: they loop over items, call an interface
 * method for each, and return how many items they handled. Both classes have a main that runs this
 * with a printing callback. Load failures are either logged through the Verbosity object or turned
 * into a null result, depending on the method.
 */
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;
using ikvm.@internal;
using java.io;
using java.lang;
using java.net;
using java.nio.file;
using java.util;
using java.util.function;
using org.json.simple;
using org.json.simple.parser;


namespace com.zaldera.utils
{
	/// <summary>
	/// Holds only static helpers and no state.
	/// </summary>
	public class Util : Object
	{
		/// <summary>
		/// Callback used by main, where aux[0] counts only the objects actually printed so it can
		/// be compared with the count jsonIter returns.
		/// </summary>
		[EnclosingMethod(null, "main", "([Ljava.lang.String;)V")]
		internal sealed class JSONPrinter : Object, IfaceJSONIter
		{
			[LineNumberTable(157)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal JSONPrinter()
			{
			}

			/// <summary>
			/// Prints every argument for each object. Objects whose "a" equals "2" are neither
			/// printed nor counted in aux[0]. Always returns 0, so jsonIter never stops early.
			/// </summary>
			[LineNumberTable(new byte[] { 110, 111, 43, 166, 119, 130, 107, 146 })]
			[MethodImpl(MethodImplOptions.NoInlining)]
			public int perform(JSONObject jsonObject, object[] args, int[] aux)
			{
				// The args are printed before the filter check, so even a skipped object prints
				// the whole args list.
				for (int j = 0; j < args.Length; j++)
				{
					object o = args[j];
					System.Console.Out.WriteLine(o);
				}
				if (Object.instancehelper_equals(jsonObject.get("a"), "2"))
				{
					return 0;
				}
				System.Console.Out.WriteLine(jsonObject);
				aux[0]++;
				return 0;
			}
		}

		/// <summary>
		/// Returns the file's raw byte[] when readBytes is true; otherwise it decodes the bytes
		/// with the platform default charset and returns the parsed JSON value. Any
		/// java.lang.Exception, whether I/O or parse, gives null, so callers cannot tell a missing
		/// file from bad JSON.
		/// </summary>
		[LineNumberTable(new byte[]
		{
			159, 132, 130, 198, 146, 132, 164, 159, 8, 129
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object getFromFile(string str, bool readBytes)
		{
			JSONParser parser = new JSONParser();
			byte[] bytes;

			try
			{
				// The empty varargs array means str alone is the whole path.
				bytes = Files.readAllBytes(Paths.get(str, new string[0]));
				if (readBytes)
				{
					return bytes;
				}
				return parser.parse(String.newhelper(bytes));
			}
			catch (System.Exception th)
			{
				if (ByteCodeHelper.MapException<Exception>(th, ByteCodeHelper.MapFlags.Unused) != null)
				{
					return null;
				}
				throw;
			}
		}

		/// <summary>
		/// Returns the parsed array, or null after logging through v when opening, reading, parsing
		/// or casting fails. FileNotFoundException is caught before IOException because it is a
		/// subclass, so missing files get the shorter message.
		/// </summary>
		[LineNumberTable(new byte[]
		{
			72, 102, 194, 103, 109, byte.MaxValue, 37, 82, 229, 48,
			129, byte.MaxValue, 12, 78, 229, 52, 130, byte.MaxValue, 24, 74,
			226, 56, 130, byte.MaxValue, 8, 70, 226, 60, 130, 127,
			12, 174
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static JSONArray loadJSONArrayFile(Verbosity v, string str)
		{
			JSONParser parser = new JSONParser();
			JSONArray jsonArray = null;
			FileReader fileReader = null;

			try
			{
				fileReader = new FileReader(str);
				// A file whose top level is an object or scalar, for example {"a":1}, parses but
				// fails this cast with ClassCastException, which is handled below.
				jsonArray = (JSONArray) parser.parse(fileReader);
			}
			catch (FileNotFoundException)
			{
				v.verboseERROR(new StringBuilder().append("Erro ao tentar abrir: '").append(str).append("'").ToString());
			}
			catch (IOException ex)
			{
				v.verboseERROR(new StringBuilder().append("Erro ao tentar abrir: '").append(str).append("'\n").append(Throwable.instancehelper_getMessage(ex)).ToString());
			}
			catch (ParseException ex)
			{
				v.verboseERROR(new StringBuilder().append("Erro ao tentar ler JSON: ").append(Throwable.instancehelper_getMessage(ex)).ToString());
			}
			catch (System.Exception ex)
			{
				// Only ClassCastException is handled here; any other exception is rethrown after
				// finally closes the reader.
				ClassCastException castException = ByteCodeHelper.MapException<ClassCastException>(ex, ByteCodeHelper.MapFlags.None);
				if (castException == null)
				{
					throw;
				}
				v.verboseERROR(new StringBuilder().append("Erro ao tentar ler JSON: ").append(str).append("'").ToString());
				v.verboseERROR(Throwable.instancehelper_getMessage(castException));
			}
			finally
			{
				// fileReader is still null when the FileReader constructor itself threw, so there
				// is nothing to close.
				if (fileReader != null)
				{
					fileReader.close();
				}
			}
			return jsonArray;
		}

		/// <summary>
		/// Writes the array's compact JSON text over the file's previous contents and returns true;
		/// on IOException it logs the path and message through v and returns false.
		/// </summary>
		[LineNumberTable(new byte[]
		{
			55, 103, 103, 110, 248, 71, 226, 59, 129, 127,
			12, 109, 162
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool saveJSONArray(Verbosity v, JSONArray jsonArray, string str)
		{
			try
			{
				FileWriter fileWriter = new FileWriter(str);
				string text = jsonArray.ToString();
				fileWriter.write(text, 0, String.instancehelper_length(text));
				fileWriter.close();
			}
			catch (IOException ex)
			{
				v.verboseERROR(new StringBuilder().append("Falha ao tentar salvar: '").append(str).append("'.").ToString());
				v.verboseERROR(Throwable.instancehelper_getMessage(ex));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Treats l as seconds since the epoch, multiplies by 1000 for milliseconds and formats in
		/// UTC; for example 86400 gives "1970-01-02 00:00:00".
		/// </summary>
		[LineNumberTable(new byte[]
		{
			15, 102, 112, 115
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string unixTimestamp2Timestamp(Long l)
		{
			Calendar calendar = Calendar.getInstance();
			// A fixed UTC zone keeps the output the same whatever the machine's default time zone
			// is.
			calendar.setTimeZone(TimeZone.getTimeZone("GMT+00:00"));
			calendar.setTimeInMillis(l.longValue() * 1000L);
			// Every %1$ field reads the same calendar argument; month, day and time fields are
			// zero-padded to two digits.
			return String.format("%1$tY-%1$tm-%1$td %1$tH:%1$tM:%1$tS", new object[1] { calendar });
		}

		/// <summary>
		/// Builds four objects {"a":"1"} to {"a":"4"}; the printer skips "2" but never returns
		/// non-zero, so aux[0] ends at 3, jsonIter returns 4 and the output is "3 / 4".
		/// </summary>
		[LineNumberTable(new byte[]
		{
			106, 230, 81, 102, byte.MaxValue, 76, 70, 139, 152, 103,
			112, 233, 60, 232, 71, 127, 10, 127, 14
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void main(string[] args)
		{
			JSONPrinter printer = new JSONPrinter();
			JSONArray jsonArray = new JSONArray();
			string[][] pairs = new string[][]
			{
				new string[] { "a", "1" },
				new string[] { "a", "2" },
				new string[] { "a", "3" },
				new string[] { "a", "4" }
			};
			// A one-element array lets the callback change a counter the caller can read
			// afterwards.
			int[] aux = new int[] { 0 };
			for (int j = 0; j < pairs.Length; j++)
			{
				string[] pair = pairs[j];
				JSONObject jsonObject = new JSONObject();
				jsonObject.put(pair[0], pair[1]);
				jsonArray.add(jsonObject);
			}
			int count = jsonIter(jsonArray, printer, new object[] { "abc", Integer.valueOf(2), new Date() }, aux);
			System.Console.Out.WriteLine(new StringBuilder().append(aux[0]).append(" / ").append(count).ToString());
		}

		/// <summary>
		/// Appends the separator after every element, then cuts the length of one separator off the
		/// end; join(",", {"a","b"}) builds "a,b," and returns "a,b".
		/// </summary>
		[LineNumberTable(new byte[]
		{
			23, 102, 144, 30, 198
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string join(string separator, string[] strings)
		{
			string text = string.Empty;
			for (int j = 0; j < strings.Length; j++)
			{
				string value = strings[j];
				text = new StringBuilder().append(text).append(value).append(separator)
					.ToString();
			}
			// With an empty separator cut is 0 and the text comes back whole.
			int cut = (separator != null) ? String.instancehelper_length(separator) : 1;
			// An empty strings array leaves text empty, which is shorter than a non-empty
			// separator, so "" is returned.
			if (String.instancehelper_length(text) < cut)
			{
				return text;
			}
			return String.instancehelper_substring(text, 0, String.instancehelper_length(text) - cut);
		}

		[LineNumberTable(new byte[]
		{
			159, 163, 155, 230, 73, 159, 0, 129
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static URL getURL(string protocol, string host, string port, string file)
		{
			// A slash is always inserted before file, so a file that already starts with "/"
			// produces a double slash.
			string spec = String.format("%s://%s:%s/%s", new object[4] { protocol, host, port, file });
			try
			{
				return new URL(spec);
			}
			catch (System.Exception th)
			{
				if (ByteCodeHelper.MapException<Exception>(th, ByteCodeHelper.MapFlags.Unused) != null)
				{
					return null;
				}
				throw;
			}
		}

		/// <summary>
		/// Calls callback for each element in order and stops at the first non-zero result; that
		/// element is not counted, so a stop on the third object returns 2.
		/// </summary>
		[LineNumberTable(new byte[]
		{
			34, 199, 138, 108, 106, 99, 226, 59, 230, 72
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int jsonIter(JSONArray jsonArray, IfaceJSONIter callback, object[] args, int[] aux)
		{
			Iterator iterator = jsonArray.iterator();
			int count = 0;
			while (iterator.hasNext())
			{
				// An element that is not a JSONObject throws ClassCastException here, which
				// propagates to the caller.
				JSONObject jsonObject = (JSONObject)iterator.next();
				if (callback.perform(jsonObject, args, aux) != 0)
				{
                    break;
				}
				count++;
			}
			return count;
		}

		[LineNumberTable(16)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Util()
		{
		}
	}

	/// <summary>
	/// Wraps one directory and passes files in it whose names match a prefix and suffix to an
	/// IfaceFilePerform callback.
	/// </summary>
	public class FiledirIter : Object
	{
		[EnclosingMethod(null, "perform", "(Lcom.zaldera.utils.IfaceFilePerform;Ljava.lang.String;Ljava.lang.String;Ljava.lang.Object;)I")]
		[Signature("Ljava/lang/Object;Ljava/util/Comparator<Ljava/io/File;>;")]
		internal class ModifiedComparator : Object, Comparator
		{
			[Modifiers(Modifiers.Synthetic | Modifiers.Final)]
			internal FiledirIter outer;

			[LineNumberTable(31)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal ModifiedComparator(FiledirIter filedirIter)
			{
                outer = filedirIter;
            }

			[LineNumberTable(34)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual int compare(File file, File file2)
			{
				// Long.compareTo sorts ascending by modification time, oldest first; Arrays.sort
				// on objects is stable, so ties keep the listFiles order.
				return Long.valueOf(file.lastModified()).compareTo(Long.valueOf(file2.lastModified()));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(31)]
			[Modifiers(Modifiers.Synthetic | Modifiers.Bridge | Modifiers.Public)]
			public virtual int compare(object lhs, object rhs)
			{
                // Bridge for the raw Comparator interface that Arrays.sort calls; it casts both
                // arguments to File.
                return compare((File) lhs, (File) rhs);
			}

			/// <summary>
			/// This and the following methods forward Comparator's default methods to the
			/// interface's shared implementations.
			/// </summary>
			public virtual Comparator thenComparing(Comparator other)
			{
				return Comparator.__DefaultMethods.thenComparing(this, other);
			}

			public virtual Comparator reversed()
			{
				return Comparator.__DefaultMethods.reversed(this);
			}

			public virtual Comparator thenComparing(Function keyExtractor, Comparator keyComparator)
			{
				return Comparator.__DefaultMethods.thenComparing(this, keyExtractor, keyComparator);
			}

			public virtual Comparator thenComparing(Function keyExtractor)
			{
				return Comparator.__DefaultMethods.thenComparing(this, keyExtractor);
			}

			public virtual Comparator thenComparingInt(ToIntFunction keyExtractor)
			{
				return Comparator.__DefaultMethods.thenComparingInt(this, keyExtractor);
			}

			public virtual Comparator thenComparingLong(ToLongFunction keyExtractor)
			{
				return Comparator.__DefaultMethods.thenComparingLong(this, keyExtractor);
			}

			public virtual Comparator thenComparingDouble(ToDoubleFunction keyExtractor)
			{
				return Comparator.__DefaultMethods.thenComparingDouble(this, keyExtractor);
			}

			bool Comparator.equals(object obj)
			{
				return Object.instancehelper_equals(this, obj);
			}
		}

		[EnclosingMethod(null, "main", "([Ljava.lang.String;)V")]
		internal sealed class FilePrinter : Object, IfaceFilePerform
		{
			[LineNumberTable(74)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal FilePrinter()
			{
			}

			/// <summary>
			/// Prints the path it is given; perform ignores the returned 0.
			/// </summary>
			[LineNumberTable(new byte[] { 27, 107 })]
			[Throws(new string[] { "java.io.IOException" })]
			[MethodImpl(MethodImplOptions.NoInlining)]
			public int filePerform(string name, object obj)
			{
				System.Console.Out.WriteLine(name);
				return 0;
			}
		}

		/// <summary>
		/// Set once by the constructor; perform lists it again on every call, so later changes to
		/// the directory are seen.
		/// </summary>
		internal File dir;

		[LineNumberTable(new byte[]
		{
			159, 155, 104, 108
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FiledirIter(string path)
		{
			// Creating a File does not check the path, so a missing path makes isDirectory false
			// and perform returns 0.
			dir = new File(path);
		}

		[LineNumberTable(new byte[]
		{
			159, 161, 130, 194, 109, 142, 135, 236, 72, 152,
			105, 116, 130, 100, byte.MaxValue, 21, 57, byte.MaxValue, 19, 85,
			226, 53, 130, 241, 73, 226, 57, 130, 241, 69, 226, 61,
			225, 69
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual int perform(IfaceFilePerform ifp, string startsWith, string endsWith, object obj)
		{
			int count = 0;
			try
			{
				if (dir.isDirectory())
				{
					// Files are sorted before filtering, so the callback receives matches oldest
					// first.
					File[] files = dir.listFiles();
					Arrays.sort(files, new ModifiedComparator(this));
					for (int i = 0; i < files.Length; i++)
					{
						File file = files[i];
						string name = file.getName();
						// These are plain prefix and suffix tests, and empty strings match every
						// name; startsWith "log" with endsWith ".txt" accepts "log1.txt" but not
						// "old.log".
						if (String.instancehelper_startsWith(name, startsWith) && String.instancehelper_endsWith(name, endsWith))
						{
							// count is incremented before the callback, so if filePerform throws
							// IOException, the returned count includes the failed file and the
							// remaining files are skipped.
							count++;
							// dir.getName() is only the last segment of the directory path, so
							// FiledirIter("/var/data") passes names like "data" + separator +
							// "file.txt".
							ifp.filePerform(new StringBuilder().append(dir.getName()).append(File.separator).append(name).ToString(), obj);
						}
					}
					return count;
				}
				return 0;
			}
			catch (FileNotFoundException ex)
			{
				// Errors go to standard error, and the number of files matched so far is returned.
				System.Console.Error.WriteLine(Throwable.instancehelper_getMessage(ex));
			}
			catch (IOException ex)
			{
				System.Console.Error.WriteLine(Throwable.instancehelper_getMessage(ex));
			}
			catch (IllegalArgumentException)
			{
			}
			// Reached after a caught exception, including an IllegalArgumentException, which is
			// dropped silently.
			return count;
		}

		[Modifiers(Modifiers.Public | Modifiers.Static | Modifiers.Final)]
		[Throws(new string[] { "java.io.IOException" })]
		[LineNumberTable(new byte[]
		{
			16, 133, 111, 127, 24, 166, 230, 73, 105, 115
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void main(string[] args)
		{
			// Without a directory argument, prints usage to standard error and exits with status
			// 1.
			if (args.Length < 1)
			{
				System.Console.Error.WriteLine("\nUso:");
				System.Console.Error.WriteLine(new StringBuilder().append("\tshell$ java ").append(ClassLiteral<FiledirIter>.Value.getName()).append(" <DIR>\n")
					.ToString());
				java.lang.System.exit(1);
			}
			FilePrinter ifp = new FilePrinter();
			FiledirIter filedirIter = new FiledirIter(args[0]);
			// Empty filters accept every file, and obj is null because FilePrinter does not read
			// it.
			filedirIter.perform(ifp, string.Empty, string.Empty, null);
		}
	}
}
