/*
 * Runs a background polling loop for one numbered device. Abstract methods do the device-specific
 * work: time, info, events, users and biometric templates. run() reads the device clock and may
 * correct it. It then repeats a cycle: refresh info, drain events while tracking a sequence number
 * (NSR) kept in conf/<nro>.nsr, write status and event files under log/ and off/, then process
 * pending batch files and online user requests, sleeping between steps. The static list and bio
 * performers adapt sendUsers and sendBio to the batch interface. main builds one concrete class by
 * reflection and runs a single command.
 */
using System;
using ikvm.@internal;
using IKVM.Runtime;
using com.zaldera.utils;
using java.io;
using java.lang.reflect;
using java.util;
using org.json.simple;
using StringBuilder = java.lang.StringBuilder;
namespace com.zaldera.ifponto
{
	public abstract class Device : Verbosity, java.lang.Runnable
	{
		/// <summary>
		/// Shared performer that forwards a batch's JSON to sendUsers; sendBatchRequest pairs it
		/// with the "list_" prefix. It is created only when the first constructor whose config
		/// holds "nro" runs.
		/// </summary>
		private static IfaceListPerform list;

		/// <summary>
		/// Shared performer that forwards a batch's JSON to sendBio; sendBatchRequest pairs it with
		/// the "&lt;separator&gt;bio_" prefix.
		/// </summary>
		private static IfaceListPerform bio;

		/// <summary>
		/// Created lazily by GetCallerID and passed to every reflection and loadLibrary call in
		/// this class.
		/// </summary>
		private static ikvm.@internal.CallerID callerId;

		/// <summary>
		/// True only when config "centralizador" is exactly "1"; then each run cycle also calls
		/// processPrebio.
		/// </summary>
		protected internal bool centralizador;

		/// <summary>
		/// Set by TemplatesIter and PrebioIter to the accumulator array they receive as args[0], so
		/// it refers to the array of the batch being processed.
		/// </summary>
		protected internal JSONArray jbiousers;

		/// <summary>
		/// The constructor's JSON object. getInfo receives it, and updateStatus adds status keys to
		/// it and writes it to log/status_&lt;nro&gt;.json.
		/// </summary>
		protected internal JSONObject config;

		/// <summary>
		/// Seconds slept before each polling step; 2 unless config "internal_delay" parses.
		/// </summary>
		protected internal int internal_delay;

		/// <summary>
		/// Last known event sequence number. loadNSR reloads it from file, and updateStatus
		/// replaces it only with values in range.
		/// </summary>
		protected internal int currentNSR;

		protected internal long nativeptr;

		/// <summary>
		/// Written to disk by saveUsers only when not null.
		/// </summary>
		protected internal User users;

		/// <summary>
		/// Hour offset added to the host clock in setTime_in and handed to setTime.
		/// </summary>
		protected internal int timediff;

		/// <summary>
		/// Identifier used in every file name and batch lookup here; stays "0" when config lacks
		/// "nro".
		/// </summary>
		protected internal string nro;

		protected internal string port;

		protected internal string ip;

		/// <summary>
		/// Used by the list performer, main and sendOnlineRequest. Only the list performer reads
		/// the return value: above 0 marks the batch DONE.
		/// </summary>
		public abstract int sendUsers(JSONArray jsonarray_users, JSONArray jsonarray_result);

		public abstract bool setTime(int diff);

		/// <summary>
		/// Returns the last NSR read; a negative value makes getEventsLoop return -1, which ends
		/// run.
		/// </summary>
		public abstract int getEvents(JSONArray jsonarray);

		/// <summary>
		/// A null return makes run log a communication failure and exit before polling starts.
		/// </summary>
		public abstract java.util.Date getTime();

		public abstract void getInfo(JSONObject jsonobject);

		public abstract JSONArray getUsers();

		public abstract int sendBio(JSONArray jsonarray_users, JSONArray jsonarray_result);

		/// <summary>
		/// Returns how many templates were obtained; PrebioIter treats a value below 1 as failure
		/// for that record.
		/// </summary>
		public abstract int getBio(JSONArray jsonarray);

		public virtual int getNsr()
		{
			return this.currentNSR;
		}

		/// <summary>
		/// Drains every "prebio_" batch, whatever clock it came from. Each batch record goes
		/// through getBio via PrebioIter, and records that end up with templates are collected,
		/// then saved as bio files. Always returns 0.
		/// </summary>
		public virtual int processPrebio()
		{
			Device.TemplatesIter templatesIter = new Device.TemplatesIter(this);
			Device.PrebioIter callBack = new Device.PrebioIter(this, templatesIter);
			int batchsProcessados = 0;
			// The loop ends when getByNro returns null; each batch is marked DONE after its files
			// are written, even if no record yielded templates.
			for (BatchRequest batch = BatchRequest.getByNro("", "prebio_"); batch != null; batch = BatchRequest.getByNro("", "prebio_"))
			{
				verboseINFO(new StringBuilder().append(batch.filename).append(" processando...").toString());
				JSONArray jsonarrayBio = new JSONArray();
				object[] args = new object[]
				{
					jsonarrayBio
				};
				// Single-element array so PrebioIter can increment the count in place.
				int[] counter = new int[]
				{
					0
				};
				Util.jsonIter(batch.json, callBack, args, counter);
				java.util.Date dateAux = new java.util.Date();
				long timestamp = dateAux.getTime();
				string[] folders = new string[]
				{
					"log",
					"off"
				};
				for (int i = 0; i < folders.Length; i++)
				{
					string folder = folders[i];
					// A batch from this same clock gets only the off/ copy. For batch nro "7" on
					// clock "7", only off/bio_7_<ts>.json is written; another clock's batch also
					// gets log/bio_7_<ts>.json.
					if (!(batch.nro.Equals(this.nro) && folder.Equals("log")))
					{
						string filename = new StringBuilder().append(folder).append(java.io.File.separator).append("bio_").append(batch.nro).append("_").append(timestamp).append(".json").toString();
						// An empty collection writes no file in either folder.
						if (jsonarrayBio.size() > 0)
						{
							Util.saveJSONArray(this, jsonarrayBio, filename);
						}
					}
				}
				batch.state = BatchRequest.State.DONE;
				batchsProcessados++;
			}
			return 0;
		}

		public virtual string getNro()
		{
			return this.nro;
		}

		private static void initListPerform()
		{
			Device.list = new Device.SendUsersPerform();
			Device.bio = new Device.SendBioPerform();
		}

		/// <summary>
		/// Reads the first line of conf/&lt;nro&gt;.nsr. A missing file or a non-numeric line sets
		/// the NSR to 1. An empty file (null line) leaves the current value. Other IO errors
		/// propagate to the caller.
		/// </summary>
		protected internal virtual void loadNSR()
		{
			string line = "";
			try
			{
				FileReader fileReader = new FileReader(this.getNSRFilename());
				BufferedReader bufferedReader = new BufferedReader(fileReader);
				line = bufferedReader.readLine();
				bufferedReader.close();
				fileReader.close();
				if (line != null)
				{
					this.currentNSR = java.lang.Integer.parseInt(line);
				}
			}
			catch (java.lang.NumberFormatException)
			{
				this.currentNSR = 1;
				this.verboseERROR(new StringBuilder().append("Falha ao tentar ler NSR: ").append(line).toString());
			}
			catch (java.io.FileNotFoundException)
			{
				this.currentNSR = 1;
			}
		}

		private string getNSRFilename()
		{
			return new StringBuilder().append("conf").append(java.io.File.separator).append(this.nro).append(".nsr").toString();
		}

		public virtual string getUsersFilename()
		{
			return new StringBuilder().append("conf").append(java.io.File.separator).append("users_").append(this.nro).append(".jdat").toString();
		}

		/// <summary>
		/// Overwrites the file with the decimal NSR and a newline, the form loadNSR reads back with
		/// readLine.
		/// </summary>
		protected internal virtual void saveNSR()
		{
			FileOutputStream fileOutputStream = new FileOutputStream(this.getNSRFilename());
			DataOutputStream dataOutputStream = new DataOutputStream(fileOutputStream);
			dataOutputStream.writeBytes(new StringBuilder().append(java.lang.String.valueOf(this.currentNSR)).append("\n").toString());
			dataOutputStream.close();
			fileOutputStream.close();
		}

		/// <summary>
		/// Does nothing for null or empty results; otherwise writes them to
		/// off/result_&lt;nro&gt;_&lt;millis&gt;.json.
		/// </summary>
		protected internal virtual void saveResults(JSONArray jsonarray)
		{
			if (jsonarray == null || jsonarray.size() < 1)
			{
				return;
			}
			java.util.Date dateAux = new java.util.Date();
			string filename = new StringBuilder().append("off").append(java.io.File.separator).append("result_").append(this.nro).append("_").append(dateAux.getTime()).append(".json").toString();
			FileWriter fileWriter = new FileWriter(filename);
			fileWriter.write(jsonarray.toJSONString());
			fileWriter.close();
		}

		/// <summary>
		/// Records an event pass. It may persist the new NSR, stamps the config with the contact
		/// time in Unix seconds, and writes it as the status file. Any events go to a new off/
		/// file.
		/// </summary>
		protected internal virtual void updateStatus(JSONArray jsonarray, int in_ultimo_nsr)
		{
			long unixtime = new java.util.Date().getTime() / 1000L;
			// Only values strictly between 1 and 2000000 are accepted: 1500 is saved, while 0, 1,
			// -1 or 2000000 keep the old NSR and leave the file untouched.
			if (in_ultimo_nsr > 1 && in_ultimo_nsr < 2000000)
			{
				this.currentNSR = in_ultimo_nsr;
				this.saveNSR();
			}
			this.config.put("unixtime", java.lang.Long.valueOf(unixtime));
			this.config.put("ultimo_contato", java.lang.Long.valueOf(unixtime));
			this.config.put("ultimo_nsr", java.lang.Integer.valueOf(this.getNsr()));
			this.config.put("notificacoes", new StringBuilder().append("nsr: ").append(this.getNsr()).append(" - ONLINE").toString());
			// A "msg" already present is kept for this write; the remove below then drops it in
			// every case, so it appears in one status file only.
			if (!this.config.containsKey("msg"))
			{
				this.config.put("msg", new StringBuilder().append("nsr: ").append(this.getNsr()).append(" - ONLINE").toString());
			}
			this.verboseINFO(new StringBuilder().append("NSR: ").append(this.getNsr()).append(" (").append(in_ultimo_nsr).append(")").toString());
			string filename = new StringBuilder().append("log").append(java.io.File.separator).append("status_").append(this.nro).append(".json").toString();
			FileWriter fileWriter = new FileWriter(filename);
			fileWriter.write(this.config.toJSONString());
			fileWriter.close();
			this.config.remove("msg");
			// With no events, only the status file is written.
			if (jsonarray.size() < 1)
			{
				return;
			}
			java.util.Date dateAux = new java.util.Date();
			filename = new StringBuilder().append("off").append(java.io.File.separator).append("off_").append(this.nro).append("_").append(dateAux.getTime()).append(".json").toString();
			java.io.File file = new java.io.File(filename);
			// Writing to a .tmp name and then renaming means the final name only appears with
			// complete content. If the rename fails it is just logged and the .tmp file remains.
			java.io.File file2 = new java.io.File(new StringBuilder().append(filename).append(".tmp").toString());
			fileWriter = new FileWriter(file2);
			fileWriter.write(jsonarray.toJSONString());
			fileWriter.close();
			if (!file2.renameTo(file))
			{
				this.verboseERROR(new StringBuilder().append("Falha ao tentar renomear arquivo temporario: ").append(filename).toString());
			}
		}

		/// <summary>
		/// Decides whether the device clock needs setting. Expected device time is host seconds
		/// plus timediff hours. With timediff -3 and host 1000000, expected is 989200. A reported
		/// 989199 differs by 1 and is left alone; 989190 differs by 10, so setTime(-3) is called.
		/// Returns false only when that call fails.
		/// </summary>
		protected internal virtual bool setTime_in(long val_time)
		{
			java.util.Date dateAux = new java.util.Date();
			long deviceTime = dateAux.getTime() / 1000L + this.timediff * 3600L;
			// Only used for the log line below.
			dateAux.setTime(deviceTime * 1000);
			if (System.Math.Abs(deviceTime - val_time) > 2L)
			{
				if (!this.setTime(this.timediff))
				{
					return false;
				}
				this.verboseINFO(new StringBuilder().append("Ajustada => ").append(dateAux).toString());
			}
			return true;
		}

		/// <summary>
		/// Fetches events repeatedly while passes keep returning them. The NSR is reloaded from
		/// file each pass, since updateStatus may have saved a new one. Example: pass one brings 50
		/// events and the NSR moves 100 to 150; pass two brings none, so 0 is returned.
		/// </summary>
		private int getEventsLoop()
		{
			int lastNsr = 0;
			JSONArray jsonarray;
			int ultimoNsr;
			int totalEventos;
			do
			{
				java.lang.Thread.sleep(this.internal_delay * 1000);
				jsonarray = new JSONArray();
				this.loadNSR();
				this.verboseINFO(new StringBuilder().append("Recupera NSR: ").append(this.getNsr()).toString());
				ultimoNsr = this.getEvents(jsonarray);
				if (ultimoNsr < 0)
				{
					return -1;
				}
				this.updateStatus(jsonarray, ultimoNsr);
				totalEventos = jsonarray.size();
				// Events arriving without the NSR moving from the previous pass are taken as a
				// stuck record. It waits 30 seconds and returns the positive count rather than
				// looping forever.
				if (totalEventos > 0 && lastNsr == this.getNsr())
				{
					this.verboseWARN("Possível registro corrompido.");
					java.lang.Thread.sleep(30000L);
					break;
				}
				lastNsr = this.getNsr();
			}
			while (totalEventos > 0);
			return totalEventos;
		}

		/// <summary>
		/// Processes every pending "list_" batch, then every "&lt;folder&gt;/bio_" batch (a
		/// "prebio_" file is left to the centralizing clock), for this clock. A batch
		/// is OK only when the performer returns more than 0; otherwise it is ERROR.
		/// </summary>
		private int sendBatchRequest()
		{
			int batchsProcessados = 0;
			object[][] performers = new object[][]
			{
				new object[] { "list_", Device.list },
				new object[] { new StringBuilder().append(java.io.File.separator).append("bio_").toString(), Device.bio }
			};
			for (int i = 0; i < performers.Length; i++)
			{
				string prefix = (string)performers[i][0];
				IfaceListPerform perform = (IfaceListPerform)performers[i][1];
				// Reset for each prefix, so the returned count covers only the last prefix's
				// batches.
				batchsProcessados = 0;
				for (BatchRequest batch = BatchRequest.getByNro(this.nro, prefix); batch != null; batch = BatchRequest.getByNro(this.nro, prefix))
				{
					this.verboseINFO(new StringBuilder().append(batch.filename).append(" processando...").toString());
					JSONArray jsonarrayResult = new JSONArray();
					// The batch is passed in args, though the shown performers ignore it.
					int ret = perform.perform(this, batch.json, jsonarrayResult, new object[] { batch });
					// Results are saved whether or not the performer succeeded.
					this.saveResults(jsonarrayResult);
					if (ret > 0)
					{
						batch.state = BatchRequest.State.DONE;
					}
					else
					{
						batch.state = BatchRequest.State.FAIL;
					}
					batchsProcessados++;
				}
			}
			return batchsProcessados;
		}

		/// <summary>
		/// Handles each pending online request for this clock in turn. A null user list is FAIL. An
		/// empty list is DONE without contacting the device. Otherwise the users are sent and the
		/// request is DONE only if results exist and every result's cod_error reads "0". Results 0,
		/// 0, 3 give FAIL.
		/// </summary>
		private int sendOnlineRequest()
		{
			int requestsProcessados = 0;
			for (UserWebRequest request = UserWebRequest.onlineRequestGetByNro(this.nro); request != null; request = UserWebRequest.onlineRequestGetByNro(this.nro))
			{
				JSONArray jsonarrayResult = new JSONArray();
				JSONArray jsonarrayUsers = request.getUsers();
				if (jsonarrayUsers == null)
				{
					request.setState(UserWebRequest.State.FAIL);
				}
				else if (jsonarrayUsers.size() < 1)
				{
					request.setState(UserWebRequest.State.DONE);
				}
				else
				{
					this.sendUsers(jsonarrayUsers, jsonarrayResult);
					this.saveResults(jsonarrayResult);
					if (jsonarrayResult.size() < 1)
					{
						request.setState(UserWebRequest.State.FAIL);
					}
					else
					{
						UserWebRequest.State state = UserWebRequest.State.DONE;
						java.util.Iterator iterator = jsonarrayResult.iterator();
						while (iterator.hasNext())
						{
							JSONObject result = (JSONObject)iterator.next();
							if (!result.get("cod_error").ToString().Equals("0"))
							{
								state = UserWebRequest.State.FAIL;
								break;
							}
						}
						request.setState(state);
					}
				}
				requestsProcessados++;
			}
			return requestsProcessados;
		}

		/// <summary>
		/// Seconds slept at the end of each run cycle; a subclass returning a negative value stops
		/// run.
		/// </summary>
		protected internal virtual int getEndIterDelay()
		{
			return 30;
		}

		/// <summary>
		/// Prints to stderr the public methods whose modifiers carry the abstract bit (1024 in
		/// java.lang.reflect.Modifier). It serves as the command list in main's usage text. Returns
		/// the number of public methods, not the number printed.
		/// </summary>
		private static int showAbstractMethods()
		{
			java.lang.reflect.Method[] methods = ClassLiteral<Device>.Value.getMethods(Device.GetCallerID());
			for (int i = 0; i < methods.Length; i++)
			{
				java.lang.reflect.Method method = methods[i];
				int modifiers = method.getModifiers();
				if ((modifiers & 1024) != 0)
				{
					java.lang.System.err.println(new StringBuilder().append("\t").append(method.getName()).toString());
				}
			}
			return methods.Length;
		}

		/// <summary>
		/// Defaults are set first. A null config or one without "nro" returns early, skipping
		/// performer setup, NSR load and library load.
		/// </summary>
		public Device(JSONObject jsono)
		{
			this.centralizador = false;
			this.jbiousers = null;
			this.internal_delay = 2;
			this.currentNSR = 0;
			this.nativeptr = 0L;
			this.users = null;
			this.timediff = 0;
			this.nro = "0";
			this.port = "";
			this.ip = "";
			this.config = jsono;
			if (this.config == null)
			{
				return;
			}
			if (!this.config.containsKey("nro"))
			{
				return;
			}
			if (Device.list == null)
			{
				Device.initListPerform();
			}
			this.nro = this.config.get("nro").ToString();
			this.setId(this.nro);
			if (this.config.containsKey("ip"))
			{
				this.ip = this.config.get("ip").ToString();
			}
			if (this.config.containsKey("porta"))
			{
				this.port = this.config.get("porta").ToString();
			}
			string libraryName = "";
			// Settings are read in order inside one try. A non-numeric value ends the block
			// silently: with "timediff" = "x", centralizador, verbosity, internal_delay and the
			// library are all skipped.
			try
			{
				this.loadNSR();
				if (this.config.containsKey("timediff"))
				{
					this.timediff = java.lang.Integer.parseInt(this.config.get("timediff").ToString());
				}
				if (this.config.containsKey("centralizador"))
				{
					string value = this.config.get("centralizador").ToString();
					if (value != null && value.Equals("1"))
					{
						this.centralizador = true;
					}
				}
				if (this.config.containsKey("verbosity"))
				{
					this.setLevel(java.lang.Integer.parseInt(this.config.get("verbosity").ToString()));
				}
				if (this.config.containsKey("internal_delay"))
				{
					this.internal_delay = java.lang.Integer.parseInt(this.config.get("internal_delay").ToString());
				}
				if (this.config.containsKey("library"))
				{
					libraryName = this.config.get("library").ToString();
					// A load failure is logged as fatal, but the object is still constructed.
					java.lang.System.loadLibrary(libraryName, Device.GetCallerID());
					this.verboseINFO(new StringBuilder().append(libraryName).append(" carregada. (Java Native Library)").toString());
				}
				else
				{
					this.verboseFATAL("library indefinida.");
				}
			}
			catch (java.lang.UnsatisfiedLinkError ex)
			{
				this.verboseFATAL(new StringBuilder().append("Falha ao tentar carregar: ").append(libraryName).append(" (").append(ex.getMessage()).append(")").toString());
			}
			catch (java.lang.NumberFormatException)
			{
			}
			catch (java.io.IOException)
			{
				this.verboseWARN("Falha ao tentar obter ultimo currentNSR.");
			}
		}

		/// <summary>
		/// Returns null when the users file is reported corrupt (class not found); other failures
		/// come from User.load.
		/// </summary>
		protected internal virtual User loadUsers()
		{
			string path = this.getUsersFilename();
			User result = null;
			try
			{
				result = User.load(path);
			}
			catch (java.lang.ClassNotFoundException ex)
			{
				this.verboseERROR(new StringBuilder().append("Arquivo corrompido: ").append(path).toString());
				this.verboseERROR(ex.getMessage());
			}
			return result;
		}

		protected internal virtual void saveUsers()
		{
			string path = this.getUsersFilename();
			try
			{
				if (this.users != null)
				{
					this.users.save(path);
				}
			}
			catch (java.io.IOException)
			{
				this.verboseERROR(new StringBuilder().append("Falha ao salvar: ").append(path).toString());
			}
		}

		/// <summary>
		/// Appends a result entry only when the input has both "cod" and "codigo"; one missing key
		/// adds nothing. sendOnlineRequest treats cod_error 0 as success.
		/// </summary>
		protected internal virtual void addResult(JSONObject in_json_object, JSONArray in_jsonarray_result, string resultado, int cod_erro)
		{
			JSONObject jsonobject = new JSONObject();
			string[] keys = new string[]
			{
				"cod",
				"codigo"
			};
			for (int i = 0; i < keys.Length; i++)
			{
				string key = keys[i];
				if (!in_json_object.containsKey(key))
				{
					return;
				}
			}
			jsonobject.put("cod", in_json_object.get("cod"));
			jsonobject.put("codigo", in_json_object.get("codigo"));
			jsonobject.put("status", resultado);
			jsonobject.put("cod_error", java.lang.Integer.valueOf(cod_erro));
			in_jsonarray_result.add(jsonobject);
		}

		public virtual void labeledVerboseDEBUG(string text, string calledMethod)
		{
			// Produces "method:: text".
			this.verboseDEBUG(java.lang.String.format("%s:: %s", new object[]
			{
				calledMethod,
				text
			}));
		}

		/// <summary>
		/// Thread body. It checks the clock once, then cycles forever through an event phase and a
		/// batch phase until a stopping condition breaks out.
		/// </summary>
		public virtual void run()
		{
			java.util.Date time = this.getTime();
			if (time == null)
			{
				this.verboseWARN("Falha comunicacao. (run)");
				return;
			}
			this.verboseINFO(new StringBuilder().append("Data/hora: ").append(time.toString()).toString());
			string configValue = DeviceManager.getConfigValue("SYNCTIME");
			// A SYNCTIME value starting with "0" disables clock correction; otherwise a failed
			// correction ends the thread before any polling.
			if (configValue.StartsWith("0", StringComparison.Ordinal))
			{
				this.verboseINFO("Sincronizacao de horario desabilitada.");
			}
			else if (!this.setTime_in(time.getTime() / 1000L))
			{
				this.verboseINFO("Falha setTime.");
				return;
			}
			for (;;)
			{
				try
				{
					java.lang.Thread.sleep(this.internal_delay * 1000);
					this.getInfo(this.config);
					if (this.getEventsLoop() < 0)
					{
						break;
					}
				}
				catch (java.lang.InterruptedException)
				{
					this.verboseFATAL("Thread Fail.");
					break;
				}
				catch (java.io.IOException ex)
				{
					this.verboseERROR("Erro ao tentar ler/salvar arquivos.");
					this.verboseFATAL(ex.getMessage());
					continue;
				}
				catch (java.lang.NoSuchMethodException ex)
				{
					this.verboseERROR(new StringBuilder().append("NoSuchMethodException: ").append(ex.getMessage()).toString());
					break;
				}
				catch (java.lang.IllegalAccessException ex)
				{
					this.verboseERROR(new StringBuilder().append("IllegalAccessException: ").append(ex.getMessage()).toString());
					break;
				}
				try
				{
					java.lang.Thread.sleep(this.internal_delay * 1000);
					if (this.centralizador)
					{
						this.processPrebio();
					}
					this.sendBatchRequest();
					this.sendOnlineRequest();
					int endIterDelay = this.getEndIterDelay();
					if (endIterDelay < 0)
					{
						break;
					}
					java.lang.Thread.sleep(endIterDelay * 1000);
				}
				catch (java.lang.InterruptedException)
				{
					this.verboseFATAL("Thread Fail.");
					break;
				}
				catch (java.io.IOException ex)
				{
					this.verboseERROR("Erro ao tentar ler/salvar arquivos.");
					this.verboseFATAL(ex.getMessage());
				}
				catch (java.lang.NoSuchMethodException ex)
				{
					this.verboseERROR(new StringBuilder().append("NoSuchMethodException: ").append(ex.getMessage()).toString());
					break;
				}
				catch (java.lang.IllegalAccessException ex)
				{
					this.verboseERROR(new StringBuilder().append("IllegalAccessException: ").append(ex.getMessage()).toString());
					break;
				}
			}
		}

		/// <summary>
		/// Splits decimal text into its last five digits (low) and the rest (high) and returns low
		/// + 65536 * high. "1234567" gives 34567 + 12 * 65536 = 820999. Text of up to five digits
		/// is returned as parsed, and non-numeric text gives 0.
		/// </summary>
		public static long convertRFID_nominal2code(string s)
		{
			try
			{
				long value = java.lang.Long.parseLong(s);
				int length = s.Length;
				if (length <= 5)
				{
					return value;
				}
				long low = java.lang.Long.parseLong(s.Substring(length - 5));
				long high = java.lang.Long.parseLong(s.Substring(0, length - 5));
				return low + 65536L * high;
			}
			catch (java.lang.NumberFormatException)
			{
			}
			return 0L;
		}

		/// <summary>
		/// Reverse of the above. Bits 16 to 23 give the high part and bits 0 to 15 the low part,
		/// padded to five digits. 820999 gives "12" and "34567", so "1234567", and 786999 gives
		/// "12" and "00567", so "1200567".
		/// </summary>
		public static string convertRFID_code2nominal(long code)
		{
			long high = (code & 16711680L) >> 16;
			long low = code & 65535L;
			return new StringBuilder().append(high).append(java.lang.String.format("%05d", new object[] { java.lang.Long.valueOf(low) })).toString();
		}

		/// <summary>
		/// Command-line harness. Arguments are: class name under com.zaldera.ifponto, command, JSON
		/// file, then key/value pairs that become the config. Fewer than 9 arguments (so under
		/// three pairs) prints usage and exits 1.
		/// </summary>
		public static void main(string[] strarr)
		{
			if (strarr.Length < 9)
			{
				java.lang.System.err.println("zaldeRa - Device Unit Teste");
				java.lang.System.err.println("\nUso:");
				java.lang.System.err.println("\tshell$ java com.zaldera.ifponto.Device <CLASS> <CMD> <Arquivo JSON> <key1> <val1> ...");
				java.lang.System.err.println("\nOnde <CMD>:");
				Device.showAbstractMethods();
				java.lang.System.err.println("\nExemplo:");
				java.lang.System.err.println("\tshell$ java -classpath zaldera.jar:ext/json-simple-1.1.jar com.zaldera.ifponto.Device IDClass getInfo - ip 192.168.1.2 porta 443 nro 1\n");
				java.lang.System.err.println("\tshell$ java -classpath zaldera.jar:ext/json-simple-1.1.jar com.zaldera.ifponto.Device IDClass sendUsers list_1_zzz.json ip 192.168.1.2 porta 443 nro 1\n");
				java.lang.System.exit(1);
			}
			try
			{
				// The native library is loaded before the constructor runs; the constructor also
				// loads any "library" key given.
				java.lang.System.loadLibrary("ifdevice4j", Device.GetCallerID());
				java.lang.Class @class = java.lang.Class.forName(new StringBuilder().append("com.zaldera.ifponto.").append(strarr[0]).toString(), Device.GetCallerID());
				java.lang.Class[] types = new java.lang.Class[]
				{
					ClassLiteral<JSONObject>.Value
				};
				java.lang.reflect.Constructor constructor = @class.getConstructor(types, Device.GetCallerID());
				JSONObject jsonobject = new JSONObject();
				// Pairs start at index 3 and go two by two; an unpaired trailing key is ignored.
				for (int i = 3; i + 1 < strarr.Length; i += 2)
				{
					jsonobject.put(strarr[i], strarr[i + 1]);
				}
				// Always overrides any verbosity given on the command line.
				jsonobject.put("verbosity", "5");
				object[] initargs = new object[]
				{
					jsonobject
				};
				Device device = (Device)constructor.newInstance(initargs, Device.GetCallerID());
				// An unknown command matches no branch and ends with exit 0.
				if (strarr[1].Equals("setTime"))
				{
					device.setTime(0);
				}
				else if (strarr[1].Equals("getTime"))
				{
					java.util.Date time = device.getTime();
					java.lang.System.@out.println(time);
				}
				else if (strarr[1].Equals("getInfo"))
				{
					device.getInfo(jsonobject);
					java.lang.System.@out.println(jsonobject);
				}
				else if (strarr[1].Equals("getEvents"))
				{
					JSONArray jsonarray = new JSONArray();
					device.getEvents(jsonarray);
					java.lang.System.@out.println(jsonarray);
				}
				else if (strarr[1].Equals("sendUsers"))
				{
					// Exit 10 when the file cannot be loaded as a JSON array.
					JSONArray jsonarray = Util.loadJSONArrayFile(device, strarr[2]);
					if (jsonarray == null)
					{
						java.lang.System.exit(10);
					}
					JSONArray jsonarrayResult = new JSONArray();
					device.sendUsers(jsonarray, jsonarrayResult);
					java.lang.System.@out.println(jsonarrayResult);
				}
				else if (strarr[1].Equals("getUsers"))
				{
					JSONArray jsonarray = device.getUsers();
					if (jsonarray == null)
					{
						java.lang.System.exit(10);
					}
					java.lang.System.@out.println(jsonarray);
					java.lang.System.err.println(new StringBuilder().append("Total de usuarios: ").append(jsonarray.size()).toString());
				}
				else if (strarr[1].Equals("sendBio"))
				{
					JSONArray jsonarray = Util.loadJSONArrayFile(device, strarr[2]);
					if (jsonarray == null)
					{
						java.lang.System.exit(10);
					}
					JSONArray jsonarrayResult = new JSONArray();
					device.sendBio(jsonarray, jsonarrayResult);
					java.lang.System.@out.println(jsonarrayResult);
				}
				else if (strarr[1].Equals("getBio"))
				{
					JSONArray jsonarray = Util.loadJSONArrayFile(device, strarr[2]);
					if (jsonarray == null)
					{
						java.lang.System.exit(10);
					}
					int total = device.getBio(jsonarray);
					java.lang.System.@out.println(jsonarray);
					java.lang.System.err.println(new StringBuilder().append("Biometrias importadas: ").append(total).toString());
				}
			}
			catch (java.lang.ClassNotFoundException ex)
			{
				java.lang.System.err.println(ex.toString());
				java.lang.System.exit(2);
			}
			catch (java.lang.InstantiationException ex)
			{
				java.lang.System.err.println(ex.toString());
				java.lang.System.exit(3);
			}
			catch (java.lang.IllegalAccessException ex)
			{
				java.lang.System.err.println(ex.toString());
				java.lang.System.exit(4);
			}
			catch (java.lang.NoSuchMethodException ex)
			{
				java.lang.System.err.println(ex.toString());
				java.lang.System.exit(5);
			}
			catch (java.lang.reflect.InvocationTargetException ex)
			{
				java.lang.System.err.println(ex.toString());
				java.lang.System.exit(6);
			}
			java.lang.System.exit(0);
		}

		/// <summary>
		/// Creates the shared caller identity on first use and reuses it afterwards.
		/// </summary>
		internal static ikvm.@internal.CallerID GetCallerID()
		{
			if (Device.callerId == null)
			{
				Device.callerId = new Device.DeviceCallerID();
			}
			return Device.callerId;
		}

		/// <summary>
		/// Adapts sendUsers to the batch interface; args are ignored and the count returned is the
		/// batch verdict.
		/// </summary>
		internal sealed class SendUsersPerform : java.lang.Object, IfaceListPerform
		{
			internal SendUsersPerform()
			{
			}

			public int perform(Device device, JSONArray jsonarray_users, JSONArray jsonarray_result, object[] args)
			{
				return device.sendUsers(jsonarray_users, jsonarray_result);
			}
		}

		internal sealed class SendBioPerform : java.lang.Object, IfaceListPerform
		{
			internal SendBioPerform()
			{
			}

			public int perform(Device device, JSONArray jsonarray_users, JSONArray jsonarray_result, object[] args)
			{
				return device.sendBio(jsonarray_users, jsonarray_result);
			}
		}

		/// <summary>
		/// Adds a record to the array in args[0] only when it has a "templates" array with at least
		/// one entry; always returns 0.
		/// </summary>
		internal class TemplatesIter : java.lang.Object, IfaceJSONIter
		{
			internal Device device;

			internal TemplatesIter(Device device)
			{
				this.device = device;
			}

			public virtual int perform(JSONObject jsonobject, object[] args, int[] counter)
			{
				if (!jsonobject.containsKey("templates"))
				{
					return 0;
				}
				if (((JSONArray)jsonobject.get("templates")).size() < 1)
				{
					return 0;
				}
				this.device.jbiousers = (JSONArray)args[0];
				this.device.jbiousers.add(jsonobject);
				return 0;
			}
		}

		/// <summary>
		/// Per-record step of processPrebio. It wraps the record in a one-element array and calls
		/// getBio on it; a total below 1 returns -1. Otherwise it runs the wrapped callback
		/// (TemplatesIter) over that array as getBio left it, collecting into args[0], and
		/// increments counter[0].
		/// </summary>
		internal class PrebioIter : java.lang.Object, IfaceJSONIter
		{
			internal IfaceJSONIter callBack;

			internal Device device;

			internal PrebioIter(Device device, IfaceJSONIter callBack)
			{
				this.device = device;
				this.callBack = callBack;
			}

			public virtual int perform(JSONObject jsonobject, object[] args, int[] counter)
			{
				JSONArray jsonarray = new JSONArray();
				jsonarray.add(jsonobject);
				int total = this.device.getBio(jsonarray);
				if (total < 1)
				{
					return -1;
				}
				this.device.jbiousers = (JSONArray)args[0];
				object[] args2 = new object[]
				{
					this.device.jbiousers
				};
				// Null counter is passed because the callback used here does not touch it.
				Util.jsonIter(jsonarray, this.callBack, args2, null);
				counter[0]++;
				return 0;
			}
		}

		/// <summary>
		/// Empty subclass whose instance GetCallerID hands to the reflection and library-loading
		/// calls.
		/// </summary>
		private sealed class DeviceCallerID : ikvm.@internal.CallerID
		{
			internal DeviceCallerID()
			{
			}
		}
	}
}
