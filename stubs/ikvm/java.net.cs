// Stand-in for the .NET port of the Java class library (java.net, javax.net.ssl,
// java.security): only the members the project calls, handing on to .NET's sockets and
// HttpClient. Not the real library.
using System.Collections.Generic;
using java.io;
using java.lang;
using Net = System.Net;
using S = System;

namespace java.net
{
    public class MalformedURLException : IOException { public MalformedURLException(string m) : base(m) { } }

    public sealed class URL : java.lang.Object
    {
        private readonly string spec;
        internal readonly S.Uri uri;

        public URL(string spec)
        {
            // Only http, https and file schemes are taken here. Java's URL also accepts other
            // schemes it has handlers for, such as ftp and jar, which this stub rejects with
            // MalformedURLException.
            if (spec == null || !S.Uri.TryCreate(spec, S.UriKind.Absolute, out uri) || !(uri.Scheme == "http" || uri.Scheme == "https" || uri.Scheme == "file"))
            {
                throw new MalformedURLException(spec == null ? "null" : "no protocol or unknown protocol: " + spec);
            }
            this.spec = spec;
        }

        public URLConnection openConnection()
        {
            // A file URL gets an IOException here, whereas Java returns a connection that reads
            // the local file.
            if (uri.Scheme == "file") throw new IOException("no HTTP connection for " + spec);
            return new HttpConnection(this);
        }

        public override string toString() { return spec; }
    }

    public abstract class URLConnection : java.lang.Object
    {
        protected internal int connectTimeout, readTimeout;
        protected internal bool doOutput;
        protected internal readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        protected URLConnection() { }
        public virtual void setConnectTimeout(int t) { connectTimeout = t; }
        public virtual void setReadTimeout(int t) { readTimeout = t; }
        public virtual void setRequestProperty(string k, string v) { properties[k] = v; }
        public virtual void setDoOutput(bool b) { doOutput = b; }
        public virtual OutputStream getOutputStream() { throw new UnsupportedOperationException(); }
        public virtual InputStream getInputStream() { throw new UnsupportedOperationException(); }
    }

    public abstract class HttpURLConnection : URLConnection
    {
        protected internal string method = "GET";
        protected HttpURLConnection() { }
        public virtual void setRequestMethod(string m) { method = m; }
        public virtual int getResponseCode() { throw new UnsupportedOperationException(); }
        public abstract void disconnect();
    }

    /// <summary>One request through HttpClient, sent when its answer is first asked for.</summary>
    internal sealed class HttpConnection : javax.net.ssl.HttpsURLConnection
    {
        private static readonly Net.Http.HttpClient client = new Net.Http.HttpClient(new Net.Http.SocketsHttpHandler { UseProxy = false })
        {
            Timeout = S.Threading.Timeout.InfiniteTimeSpan
        };
        private readonly URL url;
        private S.IO.MemoryStream body;
        private int status = -1;
        private byte[] answer;

        internal HttpConnection(URL url) { this.url = url; }

        public override OutputStream getOutputStream()
        {
            if (!doOutput) throw new IOException("cannot write to a URLConnection if doOutput=false");
            if (body == null) body = new S.IO.MemoryStream();
            return OutputStream.of(new Keep(body));
        }

        public override int getResponseCode()
        {
            if (status >= 0) return status;
            Net.Http.HttpRequestMessage request = new Net.Http.HttpRequestMessage(new Net.Http.HttpMethod(body != null && method == "GET" ? "POST" : method), url.uri);
            if (body != null) request.Content = new Net.Http.ByteArrayContent(body.ToArray());
            foreach (KeyValuePair<string, string> p in properties)
            {
                if (p.Key.Equals("Content-Length", S.StringComparison.OrdinalIgnoreCase)) continue;
                if (!request.Headers.TryAddWithoutValidation(p.Key, p.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(p.Key);
                    request.Content.Headers.TryAddWithoutValidation(p.Key, p.Value);
                }
            }
            // In Java a timeout of zero means wait forever, and the read timeout bounds each read.
            // Here a zero becomes 60 s or 600 s, and the two are summed into one deadline for the
            // whole exchange: 5000 and 0 give 605000 ms.
            int total = (connectTimeout > 0 ? connectTimeout : 60000) + (readTimeout > 0 ? readTimeout : 600000);
            try
            {
                using (S.Threading.CancellationTokenSource cts = new S.Threading.CancellationTokenSource(total))
                using (Net.Http.HttpResponseMessage response = client.Send(request, cts.Token))
                {
                    answer = response.Content.ReadAsByteArrayAsync(cts.Token).GetAwaiter().GetResult();
                    status = (int)response.StatusCode;
                }
            }
            catch (S.Exception e) when (e is Net.Http.HttpRequestException || e is S.OperationCanceledException || e is S.IO.IOException)
            {
                throw new IOException(e is S.OperationCanceledException ? "Read timed out" : e.Message);
            }
            return status;
        }

        public override InputStream getInputStream()
        {
            int code = getResponseCode();
            if (code >= 400) throw new IOException("Server returned HTTP response code: " + code + " for URL: " + url);
            return InputStream.of(new S.IO.MemoryStream(answer));
        }

        public override void disconnect() { }

        /// <summary>A stream whose Dispose leaves the request body readable.</summary>
        private sealed class Keep : S.IO.Stream
        {
            private readonly S.IO.Stream inner;
            internal Keep(S.IO.Stream inner) { this.inner = inner; }
            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { return inner.Length; } }
            public override long Position { get { return inner.Position; } set { throw new S.NotSupportedException(); } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { throw new S.NotSupportedException(); }
            public override long Seek(long offset, S.IO.SeekOrigin origin) { throw new S.NotSupportedException(); }
            public override void SetLength(long value) { throw new S.NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
        }
    }

    public class ServerSocket : java.lang.Object
    {
        private readonly Net.Sockets.TcpListener listener;

        public ServerSocket(int port)
        {
            listener = new Net.Sockets.TcpListener(Net.IPAddress.Any, port);
            IOException.run(() => listener.Start());
        }

        public virtual Socket accept() { return new Socket(IOException.run(() => listener.AcceptSocket())); }
        public virtual void close() { listener.Stop(); }
    }

    public class Socket : java.lang.Object
    {
        private readonly Net.Sockets.Socket socket;
        private readonly Net.Sockets.NetworkStream stream;
        public Socket() { }
        internal Socket(Net.Sockets.Socket socket) { this.socket = socket; stream = new Net.Sockets.NetworkStream(socket, false); }
        public virtual OutputStream getOutputStream() { return OutputStream.of(stream); }
        public virtual InputStream getInputStream() { return InputStream.of(stream); }
        public virtual void close() { IOException.run(() => socket.Close()); }
    }

    public class URLDecoder : java.lang.Object
    {
        /// <summary>As Java's: a '%' not followed by two hex digits throws IllegalArgumentException.</summary>
        public static string decode(string s, string enc)
        {
            if (S.Text.RegularExpressions.Regex.IsMatch(s, "%(?![0-9a-fA-F]{2})")) throw new IllegalArgumentException("URLDecoder: escape (%) invalido em " + s);
            // The enc argument is ignored and UTF-8 is always used, whereas Java throws for an
            // encoding it does not support.
            return Net.WebUtility.UrlDecode(s);
        }
    }

    public class URLEncoder : java.lang.Object
    {
        /// <summary>Form encoding: a space becomes '+'.</summary>
        public static string encode(string s, string enc) { return Net.WebUtility.UrlEncode(s); }
    }
}

namespace javax.net.ssl
{
    public interface KeyManager { }
    public interface TrustManager { }

    public abstract class SSLSocketFactory : java.lang.Object
    {
        protected SSLSocketFactory() { }
        internal sealed class Default : SSLSocketFactory { }
    }

    /// <summary>Keeps .NET's default certificate checks; there is nothing to set.</summary>
    public class SSLContext : java.lang.Object
    {
        /// <summary>
        /// The protocol name is not checked, whereas Java throws NoSuchAlgorithmException for one
        /// it does not know.
        /// </summary>
        public static SSLContext getInstance(string protocol) { return new SSLContext(); }
        public void init(KeyManager[] km, TrustManager[] tm, java.security.SecureRandom random) { }
        public SSLSocketFactory getSocketFactory() { return new SSLSocketFactory.Default(); }
    }

    public abstract class HttpsURLConnection : java.net.HttpURLConnection
    {
        protected HttpsURLConnection() { }
        /// <summary>
        /// The factory is dropped, whereas Java uses it for later HTTPS connections.
        /// </summary>
        public static void setDefaultSSLSocketFactory(SSLSocketFactory sf) { }
    }
}

namespace java.security
{
    public class SecureRandom : java.lang.Object { }
}
