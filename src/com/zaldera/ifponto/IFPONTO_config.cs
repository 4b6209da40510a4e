using System;
using java = global::java;
namespace com.zaldera.ifponto
{
	/// <summary>
	/// Holds the default values and the settings file name; it keeps no instance state.
	/// </summary>
	public class IFPONTO_config : global::java.lang.Object
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(7)]
		public IFPONTO_config()
		{
		}

		/// <summary>
		/// Builds a new map on every call, so a caller may change the result without touching later
		/// calls; all keys and values are strings, numbers included.
		/// </summary>
		[global::IKVM.Attributes.Signature("()Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 155, 134, 113, 113, 113, 113, 113, 
			113, 113, 113, 113, 113, 113, 113, 113, 113, 113, 113, 113, 
			113, 113, 145 })]
		public static global::java.util.HashMap getParams()
		{
			// Keys that default to an empty string are still put so that every key exists in the
			// map; a lookup that returns null means the key name is not one of these.
			global::java.util.HashMap hashMap = new global::java.util.HashMap();
			((global::java.util.AbstractMap)hashMap).put((object)"ATIVO", (object)"1");
			((global::java.util.AbstractMap)hashMap).put((object)"MODO", (object)"0");
			((global::java.util.AbstractMap)hashMap).put((object)"SYNCTIME", (object)"1");
			((global::java.util.AbstractMap)hashMap).put((object)"QTD_OFF_FILES", (object)"50");
			((global::java.util.AbstractMap)hashMap).put((object)"CLIENTID", (object)"");
			((global::java.util.AbstractMap)hashMap).put((object)"CHAVE", (object)"");
			((global::java.util.AbstractMap)hashMap).put((object)"READERS", (object)"");
			((global::java.util.AbstractMap)hashMap).put((object)"CENTRALIZADORES", (object)"");
			((global::java.util.AbstractMap)hashMap).put((object)"TIMEDIFF", (object)"");
			((global::java.util.AbstractMap)hashMap).put((object)"ID", (object)"");
			((global::java.util.AbstractMap)hashMap).put((object)"VERBOSITY", (object)"4");
			((global::java.util.AbstractMap)hashMap).put((object)"VERBOSITY_PORT", (object)"9001");
			((global::java.util.AbstractMap)hashMap).put((object)"WEBHOST", (object)"timeserver.example");
			((global::java.util.AbstractMap)hashMap).put((object)"WEBPORT", (object)"443");
			((global::java.util.AbstractMap)hashMap).put((object)"SIIN_PATH", (object)"siin_equipamentos.php");
			((global::java.util.AbstractMap)hashMap).put((object)"ONLINE", (object)"online.php");
			((global::java.util.AbstractMap)hashMap).put((object)"LOOP", (object)"50");
			((global::java.util.AbstractMap)hashMap).put((object)"OFFLINE", (object)"offline.php");
			((global::java.util.AbstractMap)hashMap).put((object)"DB", (object)"json_db.php?leitores=1");
			return hashMap;
		}

		/// <summary>
		/// Relative path, so it resolves against the process working directory rather than the
		/// assembly folder.
		/// </summary>
		public const global::System.String filename = "conf/ifponto.ini";
	}
}
