using com.zaldera.utils;
using org.json.simple;

namespace com.zaldera.ifponto
{
	/// <summary>
	/// The service's start. Reads the settings (defaults, then conf/ifponto.ini, then --KEY value
	/// arguments), serves online user requests and log clients on VERBOSITY_PORT on its own
	/// thread, and runs the reader manager on the main thread. Each reader gets an IDClass.
	/// </summary>
	public class IFPONTO : Verbosity, IfaceDevice, java.lang.Runnable
	{
		private int port;

		public IFPONTO(int level) : base(level)
		{
		}

		public virtual Device getNewDevice(JSONObject jsonobject)
		{
			return new IDClass(jsonobject);
		}

		public virtual void run()
		{
			UserWebRequest.webServerRun(this, this.port);
		}

		public static void main(string[] args)
		{
			java.util.HashMap settings = IFPONTO_config.getParams();
			Getopts.parseIniFile(settings, IFPONTO_config.filename);
			Getopts.parseCommandLine(settings, args);
			IFPONTO launcher = new IFPONTO(Getopts.getIntValue(settings, "VERBOSITY"));
			launcher.port = Getopts.getIntValue(settings, "VERBOSITY_PORT");
			new java.lang.Thread(launcher).start();
			DeviceManager.getInstance(launcher, launcher.getLevel(), settings).run();
		}
	}
}
