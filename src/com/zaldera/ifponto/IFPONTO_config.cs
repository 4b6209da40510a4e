/*
 * Supplies a fixed set of default settings as string keys mapped to string values, plus a constant
 * relative path ending in an ini file name; getParams builds a new map on every call, so callers
 * can change the returned map without affecting later calls.
 */
using System;
using java = global::java;
namespace com.zaldera.ifponto
{
	public class IFPONTO_config : global::java.lang.Object
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(7)]
		public IFPONTO_config()
		{
		}

		[global::IKVM.Attributes.Signature("()Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 155, 134, 113, 113, 113, 113, 113, 
			113, 113, 113, 113, 113, 113, 113, 113, 113, 113, 113, 113, 
			113, 113, 145 })]
		public static global::java.util.HashMap getParams()
		{
			global::java.util.HashMap hashMap = new global::java.util.HashMap();
			hashMap.put("ATIVO", "1");
			hashMap.put("MODO", "0");
			hashMap.put("SYNCTIME", "1");
			hashMap.put("QTD_OFF_FILES", "50");
			// These keys are present with empty-string values rather than absent, so containsKey
			// still reports them.
			hashMap.put("CLIENTID", "");
			hashMap.put("CHAVE", "");
			hashMap.put("READERS", "");
			hashMap.put("CENTRALIZADORES", "");
			hashMap.put("TIMEDIFF", "");
			hashMap.put("ID", "");
			// Numeric settings are stored as strings, so callers must parse them.
			hashMap.put("VERBOSITY", "4");
			hashMap.put("VERBOSITY_PORT", "9001");
			hashMap.put("WEBHOST", "timeserver.example");
			hashMap.put("WEBPORT", "443");
			hashMap.put("SIIN_PATH", "siin_equipamentos.php");
			hashMap.put("ONLINE", "online.php");
			hashMap.put("LOOP", "50");
			hashMap.put("OFFLINE", "offline.php");
			hashMap.put("DB", "json_db.php?leitores=1");
			return hashMap;
		}

		/// <summary>
		/// As a const, this value is copied into any code that references it.
		/// </summary>
		public const global::System.String filename = "conf/ifponto.ini";
	}
}
