// Stand-in time clock (a badge reader device) for development and tests.
// This is NOT the real device: it keeps all of its state in memory (lost when
// the process ends) and answers the clock protocol over HTTP on 127.0.0.1.
//
// Protocol (JSON in and out):
//   GET  time          -> {"time": s}                      clock wall time, epoch seconds
//   POST time          {"time": s} -> {"time": s}          sets the wall time (kept as offset)
//   GET  info          -> {"usuarios": n, "templates": n, "nsr": last}
//   GET  events?nsr=N  -> [{"nsr": n, "rfid": r, "time": t}, ...]   records with nsr > N
//   POST users         [{"rfid": r, "nome": "...", "codigo": "..."}, ...] -> {"total": n}
//   GET  users         -> [{"rfid": r, "nome": "...", "codigo": "..."}, ...]  rfid order
//   POST bio           [{"rfid": r, "templates": [...]}, ...] -> {"total": n}
//   GET  bio?rfid=R    -> {"rfid": R, "templates": [...]}
//   POST punch         {"rfid": R} -> {"nsr": n}           a badge swipe
// NSR 1 is the clock's own set-up record, so the first punch gets NSR 2.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace clock {

  public class Clock {

    class Holder { public long rfid; public string nome; public string codigo; }
    class Punch { public long nsr; public long rfid; public long time; }

    readonly object gate = new object();
    long offset = 0;
    long lastNsr = 1;
    readonly SortedDictionary<long, Holder> holders = new SortedDictionary<long, Holder>();
    readonly Dictionary<long, JsonArray> templates = new Dictionary<long, JsonArray>();
    readonly List<Punch> punches = new List<Punch>();
    HttpListener listener;
    static readonly JsonSerializerOptions jsonOut =
      new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static Clock start(int port) {
      Clock c = new Clock();
      c.listener = new HttpListener();
      c.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      c.listener.Start();
      Thread t = new Thread(c.loop);
      t.IsBackground = true;
      t.Start();
      return c;
    }

    public void stop() {
      try { listener.Stop(); listener.Close(); } catch (Exception) { }
    }

    public static void Main(string[] args) {
      int port;
      if (args.Length < 1 || !int.TryParse(args[0], out port)) {
        Console.Error.WriteLine("usage: clock <port>");
        Environment.Exit(1);
        return;
      }
      start(port);
      Console.WriteLine("clock: porta " + port);
      Console.Out.Flush();
      Thread.Sleep(Timeout.Infinite);
    }

    void loop() {
      while (true) {
        HttpListenerContext ctx;
        try { ctx = listener.GetContext(); } catch (Exception) { return; }   // stopped
        ThreadPool.QueueUserWorkItem(_ => handle(ctx));
      }
    }

    class Fail : Exception {
      public int status;
      public Fail(int status, string msg) : base(msg) { this.status = status; }
    }

    void handle(HttpListenerContext ctx) {
      HttpListenerRequest req = ctx.Request;
      int status = 200;
      JsonNode answer;
      try {
        answer = route(req.HttpMethod, req.Url.AbsolutePath.Trim('/'), req);
      } catch (Fail f) {
        status = f.status;
        answer = new JsonObject { ["error"] = f.Message };
      } catch (Exception e) {
        status = 500;
        answer = new JsonObject { ["error"] = e.Message };
      }
      try {
        byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "null" : answer.ToJsonString(jsonOut));
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
      } catch (Exception) { }
      lock (gate) {
        Console.WriteLine(req.HttpMethod + " " + req.RawUrl + " " + status);
        Console.Out.Flush();
      }
    }

    JsonNode route(string method, string path, HttpListenerRequest req) {
      bool get = method == "GET", post = method == "POST";
      if (path != "time" && path != "info" && path != "events" && path != "users"
          && path != "bio" && path != "punch")
        throw new Fail(404, "unknown path: /" + path);
      if (!(get && path != "punch") && !(post && (path == "time" || path == "users"
          || path == "bio" || path == "punch")))
        throw new Fail(405, "method " + method + " not allowed on /" + path);
      JsonNode body = post ? readBody(req) : null;
      lock (gate) {
        if (path == "time" && get)
          return new JsonObject { ["time"] = now() };
        if (path == "time") {
          long s;
          if (!(body is JsonObject) || !readLong(body["time"], false, out s))
            throw new Fail(400, "expected {\"time\": seconds}");
          offset = s - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
          return new JsonObject { ["time"] = s };
        }
        if (path == "info") {
          int withTemplates = 0;
          foreach (JsonArray a in templates.Values) if (a.Count > 0) withTemplates++;
          return new JsonObject { ["usuarios"] = holders.Count, ["templates"] = withTemplates,
                                  ["nsr"] = lastNsr };
        }
        if (path == "events") {
          long n;
          if (!long.TryParse(req.QueryString["nsr"], out n)) n = 0;
          JsonArray list = new JsonArray();
          foreach (Punch p in punches)
            if (p.nsr > n) list.Add(new JsonObject { ["nsr"] = p.nsr, ["rfid"] = p.rfid, ["time"] = p.time });
          return list;
        }
        if (path == "users" && get) {
          JsonArray list = new JsonArray();
          foreach (Holder h in holders.Values)
            list.Add(new JsonObject { ["rfid"] = h.rfid, ["nome"] = h.nome, ["codigo"] = h.codigo });
          return list;
        }
        if (path == "users") {
          int total = 0;
          foreach (JsonNode item in asArray(body)) {
            long r;
            if (!(item is JsonObject) || !readLong(item["rfid"], true, out r)) continue;
            holders[r] = new Holder { rfid = r, nome = text(item["nome"]), codigo = text(item["codigo"]) };
            total++;
          }
          return new JsonObject { ["total"] = total };
        }
        if (path == "bio" && get) {
          long r;
          if (!long.TryParse(req.QueryString["rfid"], out r)) throw new Fail(400, "expected bio?rfid=<number>");
          JsonArray a;
          JsonNode list = templates.TryGetValue(r, out a) ? a.DeepClone() : new JsonArray();
          return new JsonObject { ["rfid"] = r, ["templates"] = list };
        }
        if (path == "bio") {
          int total = 0;
          foreach (JsonNode item in asArray(body)) {
            long r;
            if (!(item is JsonObject) || !readLong(item["rfid"], true, out r)) continue;
            JsonNode t = item["templates"];
            templates[r] = t is JsonArray ? (JsonArray)t.DeepClone()
                         : t == null ? new JsonArray() : new JsonArray(t.DeepClone());
            total++;
          }
          return new JsonObject { ["total"] = total };
        }
        // punch
        long rfid;
        if (!(body is JsonObject) || !readLong(body["rfid"], true, out rfid))
          throw new Fail(400, "expected {\"rfid\": number}");
        lastNsr++;
        punches.Add(new Punch { nsr = lastNsr, rfid = rfid, time = now() });
        return new JsonObject { ["nsr"] = lastNsr };
      }
    }

    long now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + offset; }

    static JsonNode readBody(HttpListenerRequest req) {
      string s;
      using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8)) s = r.ReadToEnd();
      try {
        JsonNode n = JsonNode.Parse(s);
        if (n == null) throw new Fail(400, "body is null");
        return n;
      } catch (JsonException e) {
        throw new Fail(400, "malformed JSON: " + e.Message);
      }
    }

    static List<JsonNode> asArray(JsonNode body) {
      List<JsonNode> list = new List<JsonNode>();
      if (body is JsonArray a) list.AddRange(a); else list.Add(body);
      return list;
    }

    // A number or a numeric string; whole=true demands an integer (rfid), otherwise fractions are floored.
    static bool readLong(JsonNode n, bool whole, out long v) {
      v = 0;
      if (!(n is JsonValue jv)) return false;
      if (jv.TryGetValue<long>(out v)) return true;
      string s;
      if (jv.TryGetValue<string>(out s)) return long.TryParse(s.Trim(), out v);
      double d;
      if (jv.TryGetValue<double>(out d) && !double.IsNaN(d) && Math.Abs(d) < 9e15
          && (!whole || d == Math.Floor(d))) { v = (long)Math.Floor(d); return true; }
      return false;
    }

    static string text(JsonNode n) {
      if (n == null) return null;
      string s;
      if (n is JsonValue jv && jv.TryGetValue<string>(out s)) return s;
      return n.ToJsonString();
    }
  }
}
