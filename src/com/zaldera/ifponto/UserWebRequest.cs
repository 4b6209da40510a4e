/*
 * Runs a plain socket HTTP server whose open requests wait for a result and are then answered with
 * a PNG status frame. webServerRun accepts connections one at a time. A connection with data ready
 * after a second becomes a UserWebRequest, which parses the request line and query and is stored
 * in the static onlineRequest map, keyed by its socket. Idle sockets are handed to
 * Verbosity.clients instead. A request without a query gets an immediate JSON list of the users
 * queued by the others. A RequestMonitor thread ticks every 250 ms, pushing images for finished or
 * online requests and removing closed ones; all map access locks the UserWebRequest class object.
 */
namespace com.zaldera.ifponto
{
	public class UserWebRequest : com.zaldera.utils.Verbosity
	{
		/// <summary>
		/// Declaration order gives the ordinals that the rest of the class compares: 0 is ONLINE, 1
		/// and 2 (WAIT, SENDING) are still pending, and 3 and up (DONE, FAIL, CLOSED) are finished.
		/// The ordinal also indexes state_image, so adding or reordering values shifts both.
		/// </summary>
		public sealed class State : java.lang.Enum
		{
			public static UserWebRequest.State ONLINE
			{
				get{ return online; }
			}
			public static UserWebRequest.State WAIT
			{
				get{ return wait; }
			}
			public static UserWebRequest.State SENDING
			{
				get{ return sending; }
			}
			public static UserWebRequest.State DONE
			{
				get{ return done; }
			}
			public static UserWebRequest.State FAIL
			{
				get{ return fail; }
			}
			public static UserWebRequest.State CLOSED
			{
				get{ return closed; }
			}
			internal static UserWebRequest.State online;
			internal static UserWebRequest.State wait;
			internal static UserWebRequest.State sending;
			internal static UserWebRequest.State done;
			internal static UserWebRequest.State fail;
			internal static UserWebRequest.State closed;
			private static UserWebRequest.State[] valueArray;
			static State()
			{
				online = new UserWebRequest.State("ONLINE", 0);
				wait = new UserWebRequest.State("WAIT", 1);
				sending = new UserWebRequest.State("SENDING", 2);
				done = new UserWebRequest.State("DONE", 3);
				fail = new UserWebRequest.State("FAIL", 4);
				closed = new UserWebRequest.State("CLOSED", 5);
				valueArray = new UserWebRequest.State[] { online, wait, sending, done, fail, closed };
			}
			public static UserWebRequest.State[] values()
			{
				// Returns a copy, so callers cannot change the shared array.
				return (UserWebRequest.State[])UserWebRequest.State.valueArray.Clone();
			}
			private State(string name, int ordinal) : base(name, ordinal)
			{
			}
			public static UserWebRequest.State valueOf(string name)
			{
				return (UserWebRequest.State)java.lang.Enum.valueOf(ikvm.@internal.ClassLiteral<UserWebRequest.State>.Value, name);
			}
		}
		private sealed class RequestMonitor : java.lang.Runnable
		{
			/// <summary>
			/// Each tick sends images first, sleeps out the rest of the period, then cleans, so a
			/// request marked CLOSED by sendImage is closed and removed in the same tick. If
			/// sending took 40 ms it sleeps 210 ms; at 250 ms or more it does not sleep. An
			/// interrupt ends the loop and the thread.
			/// </summary>
			public void run()
			{
				try
				{
					while (true)
					{
						long begin = java.lang.System.currentTimeMillis();
						UserWebRequest.onlineRequestSendImage();
						long elapsed = java.lang.System.currentTimeMillis() - begin;
						if (elapsed < UserWebRequest.AnimationPeriod)
						{
							java.lang.Thread.sleep(UserWebRequest.AnimationPeriod - elapsed);
						}
						UserWebRequest.onlineRequestClean();
					}
				}
				catch (java.lang.InterruptedException ex)
				{
					com.zaldera.utils.Verbosity.println("Error: " + java.lang.Throwable.instancehelper_getMessage(ex));
				}
			}
		}
		public static java.util.HashMap onlineRequest;
		private static java.net.ServerSocket ssock;
		/// <summary>
		/// Ends without the blank line, so that a second header block (stream or JSON) can follow
		/// it.
		/// </summary>
		public static string IF_HTTP_200 = "HTTP/1.1 200 OK\r\nServer: SIIN\r\nConnection: Keep-Alive\r\nKeep-Alive: timeout=15, max=99\r\nAccept-Ranges: bytes\r\n";
		/// <summary>
		/// Ends with the blank line; image parts follow, each opened with --BoundaryString.
		/// </summary>
		public static string HTTP_STREAM_HEADER = "Connection: close\r\nContent-Type: multipart/x-mixed-replace;boundary=BoundaryString\r\n\r\n";
		/// <summary>
		/// No blank line here: sendQueue appends Content-Length and then the blank line.
		/// </summary>
		public static string HTTP_JSON_HEADER = "Connection: close\r\nContent-Type: text/json\r\n";
		/// <summary>
		/// A complete response with a body, written on its own when a request has failed.
		/// </summary>
		public static string IF_HTTP_500 = "HTTP/1.1 500 Internal Error\r\nServer: UserWebRequest\r\nContent-Type: text/plain\r\n\r\nErro interno.";
		private java.net.Socket sock;
		private java.io.BufferedReader br;
		private java.io.DataOutputStream dos;
		/// <summary>
		/// Holds up to 20 request lines; processHeaders always leaves the last slot null, which
		/// showParams uses as its end marker.
		/// </summary>
		private string[] headers;
		private string query;
		private string path;
		/// <summary>
		/// Stays null when the request line has no '?'; the constructor reads that as a queue
		/// request.
		/// </summary>
		private java.util.HashMap GET;
		/// <summary>
		/// Construction time in ms; onlineRequestClean fails WAIT and SENDING requests older than
		/// five minutes.
		/// </summary>
		public long start;
		/// <summary>
		/// Copied from the nro query parameter and empty when absent; onlineRequestGetByNro matches
		/// on it.
		/// </summary>
		public string nro;
		private UserWebRequest.State state;
		/// <summary>
		/// Counts animation ticks; sendImage takes it modulo the frame count to pick a frame.
		/// </summary>
		private int state_ref;
		/// <summary>
		/// Indexed by state ordinal. Each entry holds the shared sprite sheet and the top-left
		/// Point of that state's row; it is loaded once by initImages.
		/// </summary>
		private static object[][] state_image;
		private const int state_image_width = 250;
		private const int state_image_height = 250;
		/// <summary>
		/// Monitor tick length in milliseconds.
		/// </summary>
		private const int AnimationPeriod = 250;
		/// <summary>
		/// Under the class lock, closes and removes CLOSED requests, fails stale pending ones and
		/// returns how many remain. DONE and FAIL entries are left for sendImage to answer and mark
		/// CLOSED first. ONLINE requests are never timed out.
		/// </summary>
		private static int onlineRequestClean()
		{
			lock (ikvm.@internal.ClassLiteral<UserWebRequest>.Value)
			{
				int count = 0;
				int size = UserWebRequest.onlineRequest.size();
				long now = java.lang.System.currentTimeMillis();
				// Sockets to remove are collected and removed after the loop, because removing
				// from a HashMap while its iterator runs makes the iterator throw.
				java.net.Socket[] closedSockets = new java.net.Socket[size];
				if (UserWebRequest.onlineRequest != null)
				{
					java.util.Iterator it = UserWebRequest.onlineRequest.entrySet().iterator();
					while (it.hasNext())
					{
						java.util.Map.Entry entry = (java.util.Map.Entry)it.next();
						java.net.Socket socket = (java.net.Socket)entry.getKey();
						UserWebRequest userWebRequest = (UserWebRequest)entry.getValue();
						if (userWebRequest.getState().ordinal() >= UserWebRequest.State.done.ordinal())
						{
							if (userWebRequest.getState() == UserWebRequest.State.closed)
							{
								userWebRequest.close();
								closedSockets[count++] = socket;
							}
						}
						else
						{
							if (userWebRequest.getState().ordinal() == UserWebRequest.State.online.ordinal())
							{
								continue;
							}
							// 300000 ms is five minutes. A WAIT request started at t=0 is set to
							// FAIL by the first tick after t=300000, is answered with the 500
							// response by the next tick's sendImage, and is removed in that same
							// tick.
							if (now - userWebRequest.start > 300000)
							{
								userWebRequest.setState(UserWebRequest.State.fail);
							}
						}
					}
					for (int i = 0; i < count; i++)
					{
						UserWebRequest.onlineRequest.@remove(closedSockets[i]);
					}
					if (count > 0)
					{
						com.zaldera.utils.Verbosity.println("Requests Alive: " + UserWebRequest.onlineRequest.size());
					}
					return UserWebRequest.onlineRequest.size();
				}
				return 0;
			}
		}
		/// <summary>
		/// Gives every registered request one sendImage call per tick and returns how many were
		/// visited, whatever each one did.
		/// </summary>
		private static int onlineRequestSendImage()
		{
			lock (ikvm.@internal.ClassLiteral<UserWebRequest>.Value)
			{
				if (UserWebRequest.onlineRequest != null)
				{
					java.util.Iterator it = UserWebRequest.onlineRequest.entrySet().iterator();
					int count = 0;
					while (it.hasNext())
					{
						java.util.Map.Entry entry = (java.util.Map.Entry)it.next();
						UserWebRequest userWebRequest = (UserWebRequest)entry.getValue();
						userWebRequest.sendImage();
						count++;
					}
					return count;
				}
				return 0;
			}
		}
		/// <summary>
		/// Reads lines until end of stream or a line under 5 characters, which includes the empty
		/// line ending the header block. It stores at most lines.Length - 1 lines, so with 20 slots
		/// index 19 is never written and stays null. The ending line is stored but not counted. On
		/// a read error it sets FAIL and returns -1; the constructor ignores the return value.
		/// </summary>
		private int processHeaders(string[] lines)
		{
			int count;
			try
			{
				count = 0;
				while (count + 1 < lines.Length)
				{
					string text = this.br.readLine();
					lines[count] = text;
					if (text == null || java.lang.String.instancehelper_length(text) < 5)
					{
						break;
					}
					count++;
				}
			}
			catch (java.io.IOException)
			{
				this.state = UserWebRequest.State.fail;
				return -1;
			}
			return count;
		}
		/// <summary>
		/// Splits the request line (headers[0]) into path and query and decodes the query into GET.
		/// For GET /status?nro=7&amp;users=%5B%5D HTTP/1.1, path is /status, query is
		/// nro=7&amp;users=%5B%5D, GET holds nro=7 and users=[], and nro becomes 7. Without '?',
		/// path runs to the next space and GET stays null; without '/', path and query are both
		/// empty.
		/// </summary>
		private void processGET()
		{
			string line = this.headers[0];
			int begin = java.lang.String.instancehelper_indexOf(line, "/");
			int end = java.lang.String.instancehelper_indexOf(line, "?", begin);
			if (begin < 0)
			{
				this.path = "";
				this.query = "";
				return;
			}
			if (end < 0)
			{
				end = java.lang.String.instancehelper_indexOf(line, " ", begin);
				this.path = java.lang.String.instancehelper_substring(line, begin, (end < 0) ? java.lang.String.instancehelper_length(line) : end);
				this.query = "";
				return;
			}
			this.path = java.lang.String.instancehelper_substring(line, begin, end);
			begin = end + 1;
			end = java.lang.String.instancehelper_indexOf(line, " ", begin);
			this.query = java.lang.String.instancehelper_substring(line, begin, (end < 0) ? java.lang.String.instancehelper_length(line) : end);
			this.GET = new java.util.HashMap();
			string[] pairs = java.lang.String.instancehelper_split(this.query, "&");
			int pairCount = pairs.Length;
			string[] pair = new string[]
			{
				"",
				""
			};
			int index = 0;
			while (index < pairCount)
			{
				try
				{
					// Only the text between the first and second '=' is kept as the value, so
					// a=b=c gives a -> b. A repeated key keeps its last value.
					pair = java.lang.String.instancehelper_split(pairs[index], "=");
					string key = java.net.URLDecoder.decode(pair[0], "UTF-8");
					string value = "";
					if (pair.Length > 1)
					{
						value = java.net.URLDecoder.decode(pair[1], "UTF-8");
					}
					this.GET.put(key, value);
				}
				catch (java.lang.Exception ex) when (ex is java.io.UnsupportedEncodingException || ex is java.lang.IllegalArgumentException)
				{
					// A bad percent escape marks the whole request FAIL, but the remaining pairs
					// are still decoded.
					this.state = UserWebRequest.State.fail;
					this.verboseERROR("Falha ao tentar converter: " + pairs[index]);
					this.verboseERROR(java.lang.Throwable.instancehelper_getMessage(ex));
				}
				index++;
			}
			if (this.GET.containsKey("nro"))
			{
				this.nro = (string)this.GET.@get("nro");
			}
		}
		/// <summary>
		/// Logs the stored header lines up to the first null slot, then path, query and each
		/// decoded parameter.
		/// </summary>
		public virtual void showParams()
		{
			int i = 0;
			while (this.headers[i] != null)
			{
				this.verboseDEBUG(this.headers[i]);
				i++;
			}
			this.verboseDEBUG("path: " + this.path);
			this.verboseDEBUG("query: " + this.query);
			if (this.GET == null)
			{
				return;
			}
			java.util.Iterator it = this.GET.entrySet().iterator();
			while (it.hasNext())
			{
				java.util.Map.Entry entry = (java.util.Map.Entry)it.next();
				this.verboseDEBUG(entry.getKey() + " = " + entry.getValue());
			}
		}
		/// <summary>
		/// Answers a query-less request with a JSON array of {nro, users} for every registered
		/// request whose users parameter parses, then closes the connection. getUsers is called on
		/// each of them and can move them to ONLINE or FAIL as a side effect. The map is read under
		/// the lock, and writing happens after the lock is released. Returns the number of array
		/// entries; the calling request is not yet in the map, so it is never listed.
		/// </summary>
		protected internal virtual int sendQueue()
		{
			org.json.simple.JSONArray queue = new org.json.simple.JSONArray();
			int count = 0;
			lock (ikvm.@internal.ClassLiteral<UserWebRequest>.Value)
			{
				java.util.Iterator it = UserWebRequest.onlineRequest.entrySet().iterator();
				while (it.hasNext())
				{
					java.util.Map.Entry entry = (java.util.Map.Entry)it.next();
					UserWebRequest userWebRequest = (UserWebRequest)entry.getValue();
					org.json.simple.JSONArray users = userWebRequest.getUsers();
					if (users == null)
					{
						continue;
					}
					org.json.simple.JSONObject item = new org.json.simple.JSONObject();
					item.put("nro", userWebRequest.nro);
					item.put("users", users);
					queue.@add(item);
					count++;
				}
			}
			string text = queue.toJSONString();
			this.dos.writeBytes(UserWebRequest.IF_HTTP_200);
			this.dos.writeBytes(UserWebRequest.HTTP_JSON_HEADER);
			// The character count equals the byte count, because writeBytes writes one byte per
			// char.
			this.dos.writeBytes("Content-Length: " + java.lang.String.instancehelper_length(text));
			this.dos.writeBytes("\r\n\r\n" + text);
			this.dos.flush();
			this.br.close();
			this.dos.close();
			this.sock.close();
			return count;
		}
		/// <summary>
		/// Loads the sprite sheet once, under the class lock, and builds one entry per state. Row n
		/// of 250-px-high frames starts at y = n * 250, so FAIL's row starts at y=1000, and CLOSED
		/// reuses row 0. Later calls only return the entry count. An IOException from reading the
		/// sheet propagates to the constructor.
		/// </summary>
		private static int initImages(UserWebRequest request)
		{
			lock (ikvm.@internal.ClassLiteral<UserWebRequest>.Value)
			{
				int stateCount = UserWebRequest.State.values().Length;
				if (UserWebRequest.state_image != null)
				{
					return UserWebRequest.state_image.Length;
				}
				java.net.URL resource = java.lang.Object.instancehelper_getClass(request).getResource("/com/zaldera/utils/sprites.png");
				java.awt.image.BufferedImage bufferedImage = javax.imageio.ImageIO.read(resource);
				UserWebRequest.state_image = new object[][]
				{
					new object[]
					{
						bufferedImage,
						new java.awt.Point(0, 0 * UserWebRequest.state_image_height)
					},
					new object[]
					{
						bufferedImage,
						new java.awt.Point(0, 1 * UserWebRequest.state_image_height)
					},
					new object[]
					{
						bufferedImage,
						new java.awt.Point(0, 2 * UserWebRequest.state_image_height)
					},
					new object[]
					{
						bufferedImage,
						new java.awt.Point(0, 3 * UserWebRequest.state_image_height)
					},
					new object[]
					{
						bufferedImage,
						new java.awt.Point(0, 4 * UserWebRequest.state_image_height)
					},
					new object[]
					{
						bufferedImage,
						new java.awt.Point(0, 0 * UserWebRequest.state_image_height)
					}
				};
				// With six entries and six states, neither message is logged.
				if (UserWebRequest.state_image.Length < stateCount)
				{
					request.verboseERROR("State sem imagem correspondente.");
				}
				else
				{
					if (UserWebRequest.state_image.Length > stateCount)
					{
						request.verboseWARN("Imagem sem correspondencia.");
					}
				}
				return UserWebRequest.state_image.Length;
			}
		}
		/// <summary>
		/// Parses the users parameter as JSON: an object becomes a one-element array and an array
		/// is used as it is. No query gives null with no state change, and a query without users
		/// sets ONLINE. Parse errors and values that are neither object nor array, such as a number
		/// or a string, set FAIL and give null.
		/// </summary>
		public virtual org.json.simple.JSONArray getUsers()
		{
			if (this.GET == null)
			{
				return null;
			}
			if (!this.GET.containsKey("users"))
			{
				this.state = UserWebRequest.State.online;
				return null;
			}
			string text = (string)this.GET.@get("users");
			org.json.simple.parser.JSONParser parser = new org.json.simple.parser.JSONParser();
			try
			{
				object parsed = parser.parse(text);
				org.json.simple.JSONArray users;
				if (parsed is org.json.simple.JSONObject)
				{
					users = new org.json.simple.JSONArray();
					users.@add(parsed);
				}
				else
				{
					users = (org.json.simple.JSONArray)parsed;
				}
				BatchRequest.cleanASCII(users);
				this.verboseDEBUG(users.toString());
				return users;
			}
			catch (org.json.simple.parser.ParseException ex)
			{
				this.verboseERROR("Erro ao tentar abrir JSON Users: " + java.lang.Throwable.instancehelper_getMessage(ex));
				this.state = UserWebRequest.State.fail;
			}
			catch (System.InvalidCastException ex)
			{
				this.verboseERROR("Erro ao tentar abrir JSON Users: " + ex.Message);
				this.verboseERROR(text);
				this.state = UserWebRequest.State.fail;
			}
			return null;
		}
		public virtual UserWebRequest.State getState()
		{
			return this.state;
		}
		/// <summary>
		/// Ends the multipart stream with the closing boundary, then closes reader, writer and
		/// socket. It is called only by onlineRequestClean, for CLOSED requests.
		/// </summary>
		public virtual void close()
		{
			try
			{
				this.dos.writeBytes("--BoundaryString--\r\n\r\n");
				this.br.close();
				this.dos.close();
				this.sock.close();
			}
			catch (java.io.IOException ex)
			{
				this.state = UserWebRequest.State.closed;
				this.verboseERROR(java.lang.Throwable.instancehelper_getMessage(ex));
			}
		}
		/// <summary>
		/// CLOSED cannot be left through this method; direct assignments to state inside the class
		/// do not pass this check.
		/// </summary>
		public virtual void setState(UserWebRequest.State state)
		{
			if (this.state == UserWebRequest.State.closed)
			{
				return;
			}
			this.state = state;
		}
		/// <summary>
		/// Called once per tick. Pending states (WAIT, SENDING) and CLOSED send nothing. FAIL sends
		/// the 500 response and becomes CLOSED. ONLINE and DONE send a single PNG frame as one
		/// multipart part and become CLOSED, so each connection gets one answer.
		/// </summary>
		public virtual void sendImage()
		{
			int ordinal = this.state.ordinal();
			if (this.state == UserWebRequest.State.closed)
			{
				return;
			}
			if (ordinal > 0 && ordinal < UserWebRequest.State.done.ordinal())
			{
				return;
			}
			try
			{
				if (this.state == UserWebRequest.State.fail)
				{
					this.dos.writeBytes(UserWebRequest.IF_HTTP_500);
					this.dos.flush();
					this.state = UserWebRequest.State.closed;
					return;
				}
				java.awt.image.BufferedImage bufferedImage = (java.awt.image.BufferedImage)UserWebRequest.state_image[ordinal][0];
				java.awt.Point point = (java.awt.Point)UserWebRequest.state_image[ordinal][1];
				int frames = bufferedImage.getWidth(null) / UserWebRequest.state_image_width;
				// Frames are the 250-px columns of the sheet. With a 1000-px-wide sheet there are
				// 4 frames. An ONLINE request is answered on its first tick with frame 0. A DONE
				// request waits until the counter reaches 3, its fourth DONE tick, and gets the
				// last frame.
				int frame = this.state_ref++ % frames;
				int x = point.x + frame * UserWebRequest.state_image_width;
				if (frame != frames - 1 && this.state != UserWebRequest.State.online)
				{
					return;
				}
				this.dos.writeBytes(UserWebRequest.IF_HTTP_200);
				this.dos.writeBytes(UserWebRequest.HTTP_STREAM_HEADER);
				this.dos.flush();
				this.dos.writeBytes("--BoundaryString\r\n");
				this.dos.writeBytes("Content-type: image/png\r\n");
				this.dos.writeBytes("\r\n");
				java.awt.image.BufferedImage subimage = bufferedImage.getSubimage(x, point.y, UserWebRequest.state_image_width, UserWebRequest.state_image_height);
				javax.imageio.ImageIO.write(subimage, "png", this.dos);
				this.dos.writeBytes("\r\n\r\n");
				this.state = UserWebRequest.State.closed;
			}
			catch (java.io.IOException ex)
			{
				this.state = UserWebRequest.State.closed;
				this.verboseERROR(java.lang.Throwable.instancehelper_getMessage(ex));
			}
		}
		/// <summary>
		/// Reads and parses the request at once, so it blocks on the socket until the header block
		/// ends. A request with no query is answered with the queue and set CLOSED. Otherwise it
		/// becomes WAIT when both users and nro are given and ONLINE if not, unless parsing already
		/// set FAIL. Images are loaded here so that sendImage can index state_image on the first
		/// tick. A failure to write the queue or to load the images sets CLOSED.
		/// </summary>
		public UserWebRequest(java.net.Socket s, java.io.BufferedReader br)
		{
			this.GET = null;
			this.state = UserWebRequest.State.wait;
			this.state_ref = 0;
			try
			{
				this.sock = s;
				this.br = br;
				this.dos = new java.io.DataOutputStream(this.sock.getOutputStream());
				this.nro = "";
			}
			catch (java.io.IOException)
			{
				this.dos = null;
				this.state = UserWebRequest.State.fail;
				return;
			}
			this.start = java.lang.System.currentTimeMillis();
			this.headers = new string[20];
			this.processHeaders(this.headers);
			this.processGET();
			this.showParams();
			try
			{
				if (this.GET == null)
				{
					this.sendQueue();
					this.state = UserWebRequest.State.closed;
					return;
				}
				if (this.state != UserWebRequest.State.fail)
				{
					if (!this.GET.containsKey("users") || !this.GET.containsKey("nro"))
					{
						this.state = UserWebRequest.State.online;
					}
					else
					{
						this.state = UserWebRequest.State.wait;
					}
				}
				UserWebRequest.initImages(this);
			}
			catch (java.io.IOException ex)
			{
				this.verboseERROR("Falha ao enviar response: " + java.lang.Throwable.instancehelper_getMessage(ex));
				this.state = UserWebRequest.State.closed;
			}
		}
		/// <summary>
		/// Registers the request under its socket and returns the new map size; before webServerRun
		/// has created the map it stores nothing and returns 0.
		/// </summary>
		private static int onlineRequestPut(java.net.Socket socket, UserWebRequest request)
		{
			lock (ikvm.@internal.ClassLiteral<UserWebRequest>.Value)
			{
				int result;
				if (UserWebRequest.onlineRequest != null)
				{
					UserWebRequest.onlineRequest.put(socket, request);
					result = UserWebRequest.onlineRequest.size();
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}
		/// <summary>
		/// Waits one second, then treats the socket as a web request only if the client has already
		/// sent data. Otherwise it returns false, which makes webServerRun keep the socket as a
		/// Verbosity client. Read and interrupt errors are logged and still return true, so such
		/// sockets are neither registered nor kept as clients.
		/// </summary>
		private static bool webRequestHandler(java.net.Socket socket)
		{
			try
			{
				java.lang.Thread.sleep(1000);
				java.io.BufferedReader bufferedReader = new java.io.BufferedReader(new java.io.InputStreamReader(socket.getInputStream()));
				if (!bufferedReader.ready())
				{
					return false;
				}
				UserWebRequest request = new UserWebRequest(socket, bufferedReader);
				UserWebRequest.onlineRequestPut(socket, request);
			}
			catch (java.io.IOException)
			{
				com.zaldera.utils.Verbosity.println("Falha ao tentar processar requisicao Web.");
			}
			catch (java.lang.InterruptedException)
			{
				com.zaldera.utils.Verbosity.println("Thread error: requisicao Web.");
			}
			return true;
		}
		/// <summary>
		/// Claims the first WAIT request whose nro equals the argument by moving it to SENDING, so
		/// a second call does not return it again. HashMap order is unspecified, so when several
		/// requests match, which one is returned is not fixed.
		/// </summary>
		public static UserWebRequest onlineRequestGetByNro(string nro)
		{
			lock (ikvm.@internal.ClassLiteral<UserWebRequest>.Value)
			{
				if (UserWebRequest.onlineRequest != null)
				{
					java.util.Iterator it = UserWebRequest.onlineRequest.entrySet().iterator();
					while (it.hasNext())
					{
						java.util.Map.Entry entry = (java.util.Map.Entry)it.next();
						UserWebRequest userWebRequest = (UserWebRequest)entry.getValue();
						if (!java.lang.String.instancehelper_equals(userWebRequest.nro, nro) || userWebRequest.getState() != UserWebRequest.State.wait)
						{
							continue;
						}
						userWebRequest.setState(UserWebRequest.State.sending);
						return userWebRequest;
					}
					return null;
				}
				return null;
			}
		}
		/// <summary>
		/// Blocks the calling thread in the accept loop. Does nothing if a server socket is already
		/// open or if the port check or bind fails. Connections are handled one at a time on this
		/// thread, each taking at least the one-second wait in webRequestHandler. An IOException
		/// from accept or from opening a client stream ends the loop, closes the server socket and
		/// clears ssock, so the server can be started again.
		/// </summary>
		public static void webServerRun(com.zaldera.utils.Verbosity v, int port)
		{
			int running = 1;
			if (UserWebRequest.ssock != null)
			{
				return;
			}
			if (com.zaldera.utils.Verbosity.checkPort(port))
			{
				try
				{
					UserWebRequest.ssock = new java.net.ServerSocket(port);
				}
				catch (java.io.IOException)
				{
					com.zaldera.utils.Verbosity.println("(UserWebRequest) Falha ao tentar abrir porta: " + port);
					return;
				}
			}
			else
			{
				return;
			}
			if (com.zaldera.utils.Verbosity.clients == null)
			{
				com.zaldera.utils.Verbosity.clients = new java.util.HashMap();
			}
			if (UserWebRequest.onlineRequest == null)
			{
				UserWebRequest.onlineRequest = new java.util.HashMap();
			}
			v.verboseINFO("(UserWebRequest) Server running on port: " + port);
			UserWebRequest.RequestMonitor monitor = new UserWebRequest.RequestMonitor();
			// The map is created above, before the monitor starts, so the monitor's first calls
			// already find it.
			new java.lang.Thread(monitor).start();
			while (running != 0)
			{
				try
				{
					java.net.Socket socket = UserWebRequest.ssock.accept();
					if (!UserWebRequest.webRequestHandler(socket))
					{
						// Verbosity.clients is changed while holding the Verbosity class object as
						// the lock.
						lock (ikvm.@internal.ClassLiteral<com.zaldera.utils.Verbosity>.Value)
						{
							com.zaldera.utils.Verbosity.clients.put(socket, new java.io.DataOutputStream(socket.getOutputStream()));
						}
					}
				}
				catch (java.io.IOException)
				{
					com.zaldera.utils.Verbosity.println("(UserWebRequest) Falha socket.");
					running = 0;
				}
			}
			try
			{
				UserWebRequest.ssock.close();
			}
			catch (java.io.IOException)
			{
			}
			UserWebRequest.ssock = null;
		}
	}
}
