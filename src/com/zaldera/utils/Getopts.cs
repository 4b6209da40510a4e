/*
 * Static helpers that load string options into a caller-supplied HashMap (from argument pairs,
 * "--key value" command lines or key=value files) and perform HTTP GET or POST requests that
 * return the response as text or as a JSON array. Every HTTP helper funnels into the URL overload
 * of httpPerform, which installs the process-wide socket factory from IgnoreSSL, sends the body
 * and reads the response only on status 200. The host/port overloads pick https only when the port
 * is exactly "443", otherwise http. Failures are reported through the Verbosity object and surface
 * as a null result.
 */
using System;

namespace com.zaldera.utils
{
	using JSONArray = org.json.simple.JSONArray;
	
	using JSONObject = org.json.simple.JSONObject;
	
	using ParseException = org.json.simple.parser.ParseException;
	
	using JSONParser = org.json.simple.parser.JSONParser;
	
	
	
	/// <summary> Esta classe é um utilitário para guardar funcionalidades que não puderam ser
	/// agrupadas em outra classe ou pacote, devido a uma falta de *fit* muito grande
	/// e ao princípio da separação de interesses.
	/// 
	/// </summary>
	public class Getopts
	{
		
		/// <summary>
		/// Returns 0 both when the key is absent and when its value is not a decimal integer, so
		/// callers cannot tell those cases from a stored "0". The stored value must be a String
		/// because of the cast.
		/// </summary>
		public static int getIntValue(java.util.HashMap hm, System.String str)
		{
			if (!hm.containsKey(str))
				return 0;
			
			try
			{
				return java.lang.Integer.parseInt((System.String) hm.get(str));
			}
			catch (java.lang.NumberFormatException)
			{
			}
			
			return 0;
		}
		
		/// <param name="strarr">Lista de argumentos.
		/// </param>
		public static void  parseStringArray(java.util.HashMap hm, System.String[] strarr)
		{
			// Reads arguments as key/value pairs; an unpaired trailing element is ignored, e.g.
			// ["a","1","b"] stores only a→1. A repeated key keeps its last value.
			for (int i = 0; (i + 1) < strarr.Length; i += 2)
			{
				hm.put(strarr[i], strarr[i + 1]);
			}
		}
		
		/// <summary> Idem ao método parseStringArray(), porém este método só considera
		/// as chaves da forma --chave, guardadas sem o prefixo "--".
		/// 
		/// </summary>
		/// <param name="strarr">Lista de argumentos.
		/// </param>
		public static void  parseCommandLine(java.util.HashMap hm, System.String[] strarr)
		{
			for (int i = 0; (i + 1) < strarr.Length; i += 2)
			{
				// Keys are only checked at even positions, so a pair whose key lacks "--" is
				// skipped together with its value. E.g. ["--host","x","-v","y"] stores only
				// host→x.
				if (!strarr[i].StartsWith("--"))
					continue;
				
				System.String key = strarr[i].Substring(2);
				hm.put(key, strarr[i + 1]);
			}
		}
		
		/// <summary> Lê um arquivo no formato: chave=valor. 
		/// 
		/// </summary>
		/// <param name="fn">Nome do arquivo.
		/// </param>
		public static void  parseIniFile(java.util.HashMap hm, System.String fn)
		{
			try
			{
				System.IO.StreamReader br = new System.IO.StreamReader(fn);
				System.String line;
				
				while ((line = br.ReadLine()) != null)
				{
					int i = line.IndexOf("=");
					// Skips lines with no "=" (index -1) and lines starting with "=" (index 0),
					// which would give an empty key.
					if (i < 1)
						continue;
					
					System.String key = line.Substring(0, i);
					// Only the first "=" splits the line, so "a=b=c" gives key "a" and value
					// "b=c"; neither part is trimmed.
					System.String val = line.Substring(i + 1);
					
					// Only keys already in the map are updated, so the caller must pre-fill it
					// with every accepted key, typically with defaults.
					if (!hm.containsKey(key))
						continue;
					
					hm.put(key, val);
				}
				
				br.Close();
			}
			catch (System.IO.FileNotFoundException)
			{
				System.Console.Error.WriteLine("Falha ao tentar abrir: '" + fn + "'.");
			}
			catch (System.IO.IOException)
			{
				System.Console.Error.WriteLine("Falha ao tentar ler: '" + fn + "'.");
			}
		}
		
		public static void  IgnoreSSL()
		{
			// Replaces the default socket factory for every HttpsURLConnection opened afterwards
			// in the process, not just this request.
			javax.net.ssl.SSLContext context = javax.net.ssl.SSLContext.getInstance("SSL");
			context.init(null, null, null);
			javax.net.ssl.HttpsURLConnection.setDefaultSSLSocketFactory(context.getSocketFactory());
		}

		public static System.String httpPerform(Verbosity v, System.String protocol, System.String host, System.String port, System.String dir, System.String query, System.String delimiter, System.String ctype, byte[] barr)
		{
			// The "?" is always added, even when query is empty.
			System.String urlstr = protocol + "://" + host + ":" + port + "/" + dir + "?" + query;
			java.net.URL url = new java.net.URL(urlstr);
			
			return httpPerform(v, url, delimiter, ctype, barr);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static System.String httpPerform(Verbosity v, java.net.URL url, System.String delimiter, System.String ContentType, byte[] barr)
		{
			try
			{
				IgnoreSSL();
			}
			catch (System.Exception e)
			{
				v.verboseFATAL(e.Message);
				return null;
			}
			
			java.net.HttpURLConnection hurlc = (java.net.HttpURLConnection) url.openConnection();
			
			// Connection must be made within 5 seconds; each read may wait up to 60 seconds.
			hurlc.setConnectTimeout(5000);
			hurlc.setReadTimeout(60000);
			
			hurlc.setRequestProperty("User-Agent", "zaldeRa SIIN");

			hurlc.setRequestProperty("Content-Type", ContentType);

			// A null body means GET; any body, even an empty array, makes the request a POST with
			// a matching Content-Length.
			if (barr == null)
			{
                hurlc.setRequestMethod("GET");
			}
			else
			{
                hurlc.setRequestMethod("POST");

				hurlc.setRequestProperty("Content-Length", "" + barr.Length);
				hurlc.setDoOutput(true);

				java.io.DataOutputStream dos = new java.io.DataOutputStream(hurlc.getOutputStream());
				dos.write(barr);
				dos.flush();
				dos.close();
            }
			
			// Reading the response code completes the request; any status other than 200,
			// including other 2xx codes, is logged and gives a null result.
			int responseCode = hurlc.getResponseCode();
			System.String entireResp = null;
			
			if (responseCode != 200)
			{
				v.verboseERROR("Falha ao tentar acessar: " + url + " (" + responseCode + ")");
			}
			else
			{
				entireResp = getHTTPResponse(hurlc, delimiter);
			}
			
			hurlc.disconnect();
			
			return entireResp;
		}
		
		public static System.String getHTTPResponse(java.net.HttpURLConnection hurlc, System.String delimiter)
		{
			java.io.BufferedReader br = new java.io.BufferedReader(new java.io.InputStreamReader(hurlc.getInputStream()));
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.String line;
			
			while ((line = br.readLine()) != null)
			{
			// The delimiter follows every line, including the last; with a null delimiter the
			// lines are joined with no separator, dropping the line breaks.
			sb.Append(line);
			if (delimiter != null)
			sb.Append(delimiter);
			}
			
			br.close();
			return sb.ToString();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static System.String httpPerform(Verbosity v, System.String host, System.String port, System.String dir, System.String query, System.String delimiter, System.String ctype, byte[] barr)
		{
			try
			{
				IgnoreSSL();
			}
			catch (System.Exception e)
			{
				v.verboseFATAL(e.Message);
				return null;
			}
			
			System.String proto = "http";
			// The port string must match "443" exactly to select https.
			if (port.Equals("443"))
			proto = "https";
			
			return httpPerform(v, proto, host, port, dir, query, delimiter, ctype, barr);
		}

		public static JSONArray httpJsonPost(Verbosity v, java.net.URL url, System.String postContent)
		{
			JSONArray json = null;
			
			byte[] barr = null;
			
			if (postContent != null)
				barr = System.Text.Encoding.Default.GetBytes(postContent);
			
			
			System.String str = httpPerform(v, url, null, "application/json", barr);
			
			if (str == null)
			{
				return null;
			}
			
			// Single quotes are replaced with spaces before parsing, which also changes any quotes
			// inside string values.
			System.String _json = str.Replace("\'", " ");
			
			JSONParser parser = new JSONParser();
			
			try
			{
				System.Object obj = parser.parse(_json);
				
				// A single JSON object is wrapped so callers always get an array.
				if (obj is JSONObject)
				{
					json = new JSONArray();
					json.add(obj);
				}
				else
				{
					json = (JSONArray) obj;
				}
				
			}
			catch (java.lang.NumberFormatException e)
			{
				// Logs the failure and returns null.
				v.verboseFATAL("Falha: '" + e.getMessage() + "'\nResponse: '" + _json + "'");
			}
			catch (ParseException)
			{
				// Text that is not valid JSON is returned as a one-element array holding the text
				// as received, after the quote replacement.
				json = new JSONArray();
				json.add(_json);
			}
			
			return json;
		}

		public static JSONArray httpJsonPost(Verbosity v, System.String host, System.String port, System.String dir, System.String query, System.String postContent)
		{
			System.String proto = "http";
			if (port.Equals("443"))
				proto = "https";
			
			System.String urlstr = proto + "://" + host + ":" + port + "/" + dir + "?" + query;
			java.net.URL url = new java.net.URL(urlstr);
			
			return httpJsonPost(v, url, postContent);
		}

		public static System.String httpSendFile(Verbosity v, System.String host, System.String port, System.String dir, System.String query, System.String delimiter, byte[] barr)
		{
			return httpPerform(v, host, port, dir, query, delimiter, "multipart/form-data", barr);
		}

		public static System.String httpSendFile(Verbosity v, java.net.URL url, System.String delimiter, byte[] barr)
		{
			return httpPerform(v, url, delimiter, "multipart/form-data", barr);
		}

		public static System.String httpGetContent(Verbosity v, System.String host, System.String port, System.String dir, System.String query, System.String delimiter)
		{
			return httpPerform(v, host, port, dir, query, delimiter, "application/x-www-form-urlencoded", null);
		}

		public static System.String httpGetContent(Verbosity v, java.net.URL url, System.String delimiter)
		{
			return httpPerform(v, url, delimiter, "application/x-www-form-urlencoded", null);
		}

		public static JSONArray httpGetJSON(Verbosity v, System.String host, System.String port, System.String dir, System.String query)
		{
			// Passes a null body, so this is sent as a GET despite going through the POST helper.
			return httpJsonPost(v, host, port, dir, query, null);
		}
	}
}
