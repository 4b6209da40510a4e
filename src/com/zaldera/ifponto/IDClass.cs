using com.zaldera.utils;
using org.json.simple;
using StringBuilder = java.lang.StringBuilder;
namespace com.zaldera.ifponto
{
	/// <summary>
	/// Clock that talks JSON over HTTP at ip:porta (https when porta is 443). Every call that gets
	/// no answer, a non-200 answer or no connection counts as a failure of the operation.
	/// </summary>
	public class IDClass : Device
	{
		public IDClass(JSONObject jsono) : base(jsono)
		{
		}

		/// <summary>
		/// GET when post is null, otherwise POST of the given JSON text. Returns null on failure.
		/// </summary>
		private JSONArray request(string dir, string query, string post)
		{
			JSONArray answer;
			try
			{
				if (post == null)
				{
					answer = Getopts.httpGetJSON(this, this.ip, this.port, dir, query);
				}
				else
				{
					answer = Getopts.httpJsonPost(this, this.ip, this.port, dir, query, post);
				}
			}
			catch (java.io.IOException ex)
			{
				this.verboseERROR(new StringBuilder().append("Falha de comunicacao: ").append(this.ip).append(":").append(this.port).append("/").append(dir).append(" (").append(ex.getMessage()).append(")").toString());
				return null;
			}
			this.verboseDEBUG(new StringBuilder().append(dir).append(" => ").append(answer).toString());
			return answer;
		}

		/// <summary>
		/// An object answer comes back as a one-element array; anything else gives null.
		/// </summary>
		private static JSONObject firstObject(JSONArray answer)
		{
			if (answer == null || answer.size() < 1 || !(answer.get(0) is JSONObject))
			{
				return null;
			}
			return (JSONObject)answer.get(0);
		}

		/// <summary>
		/// A whole number from a JSON value (java.lang.Long or its text); -1 when it is none.
		/// </summary>
		private static long toLong(object value)
		{
			if (value is java.lang.Long)
			{
				return ((java.lang.Long)value).longValue();
			}
			try
			{
				return java.lang.Long.parseLong(value == null ? null : value.ToString());
			}
			catch (java.lang.NumberFormatException)
			{
				return -1L;
			}
		}

		/// <summary>
		/// The clock code of the record's "cracha"; a missing or non-numeric badge gives 0.
		/// </summary>
		private static long crachaCode(JSONObject record)
		{
			object cracha = record.get("cracha");
			return Device.convertRFID_nominal2code(cracha == null ? "0" : cracha.ToString());
		}

		public override java.util.Date getTime()
		{
			JSONObject answer = IDClass.firstObject(this.request("time", "", null));
			long seconds = answer == null ? -1L : IDClass.toLong(answer.get("time"));
			if (seconds < 0L)
			{
				this.verboseERROR("Falha ao tentar obter horario.");
				return null;
			}
			java.util.Date date = new java.util.Date();
			date.setTime(seconds * 1000L);
			return date;
		}

		/// <summary>
		/// Sets the clock to the host time shifted by diff hours.
		/// </summary>
		public override bool setTime(int diff)
		{
			long seconds = new java.util.Date().getTime() / 1000L + diff * 3600L;
			JSONObject body = new JSONObject();
			body.put("time", java.lang.Long.valueOf(seconds));
			if (this.request("time", "", body.toJSONString()) == null)
			{
				this.verboseERROR("Falha ao tentar ajustar horario.");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies every key of the clock's counts into the given object.
		/// </summary>
		public override void getInfo(JSONObject jsonobject)
		{
			JSONObject answer = IDClass.firstObject(this.request("info", "", null));
			if (answer == null)
			{
				this.verboseWARN("Falha ao tentar obter informacoes.");
				return;
			}
			java.util.Iterator iterator = answer.entrySet().iterator();
			while (iterator.hasNext())
			{
				java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
				jsonobject.put(entry.getKey(), entry.getValue());
			}
		}

		/// <summary>
		/// Adds the punches after the current NSR and returns the last NSR read (the current one
		/// when there are none), or -1 on failure.
		/// </summary>
		public override int getEvents(JSONArray jsonarray)
		{
			JSONArray answer = this.request("events", new StringBuilder().append("nsr=").append(this.getNsr()).toString(), null);
			if (answer == null)
			{
				this.verboseERROR("Falha ao tentar obter eventos.");
				return -1;
			}
			int lastNsr = this.getNsr();
			java.util.Iterator iterator = answer.iterator();
			while (iterator.hasNext())
			{
				JSONObject record = (JSONObject)iterator.next();
				JSONObject punch = new JSONObject();
				punch.put("nsr", record.get("nsr"));
				punch.put("cartao", Device.convertRFID_code2nominal(IDClass.toLong(record.get("rfid"))));
				punch.put("datahora", Util.unixTimestamp2Timestamp((java.lang.Long)record.get("time")));
				jsonarray.add(punch);
				lastNsr = (int)IDClass.toLong(record.get("nsr"));
			}
			this.verboseINFO(new StringBuilder().append("Eventos recebidos: ").append(jsonarray.size()).toString());
			return lastNsr;
		}

		public override JSONArray getUsers()
		{
			JSONArray answer = this.request("users", "", null);
			if (answer == null)
			{
				this.verboseERROR("Falha ao tentar obter usuarios.");
			}
			return answer;
		}

		public override int sendUsers(JSONArray jsonarray_users, JSONArray jsonarray_result)
		{
			return this.sendRecords("users", jsonarray_users, jsonarray_result);
		}

		public override int sendBio(JSONArray jsonarray_users, JSONArray jsonarray_result)
		{
			return this.sendRecords("bio", jsonarray_users, jsonarray_result);
		}

		/// <summary>
		/// Sends the records with a valid badge (and, for "bio", a "templates" array) in one POST.
		/// Each record gets a result row; returns how many the clock took, or 0 on failure.
		/// </summary>
		private int sendRecords(string dir, JSONArray records, JSONArray result)
		{
			bool bio = dir.Equals("bio");
			JSONArray send = new JSONArray();
			JSONArray sent = new JSONArray();
			java.util.Iterator iterator = records.iterator();
			while (iterator.hasNext())
			{
				JSONObject record = (JSONObject)iterator.next();
				long code = IDClass.crachaCode(record);
				if (code <= 0L)
				{
					this.addResult(record, result, "Cracha invalido", 1);
					continue;
				}
				JSONObject item = new JSONObject();
				item.put("rfid", java.lang.Long.valueOf(code));
				if (bio)
				{
					if (!(record.get("templates") is JSONArray))
					{
						this.addResult(record, result, "Biometria ausente", 1);
						continue;
					}
					item.put("templates", record.get("templates"));
				}
				else
				{
					item.put("nome", record.get("nome"));
					item.put("codigo", record.get("codigo"));
				}
				send.add(item);
				sent.add(record);
			}
			if (send.size() < 1)
			{
				return 0;
			}
			JSONObject answer = IDClass.firstObject(this.request(dir, "", send.toJSONString()));
			long total = answer == null ? -1L : IDClass.toLong(answer.get("total"));
			iterator = sent.iterator();
			while (iterator.hasNext())
			{
				this.addResult((JSONObject)iterator.next(), result, total < 0L ? "Falha de comunicacao" : "OK", total < 0L ? 1 : 0);
			}
			if (total < 0L)
			{
				this.verboseERROR(new StringBuilder().append("Falha ao tentar enviar: ").append(dir).toString());
				return 0;
			}
			this.verboseINFO(new StringBuilder().append("Enviados (").append(dir).append("): ").append(total).append(" / ").append(send.size()).toString());
			return (int)total;
		}

		/// <summary>
		/// Fills "templates" of each record whose badge has some on the clock. Returns how many
		/// records got templates, or 0 when the clock does not answer.
		/// </summary>
		public override int getBio(JSONArray jsonarray)
		{
			int total = 0;
			java.util.Iterator iterator = jsonarray.iterator();
			while (iterator.hasNext())
			{
				JSONObject record = (JSONObject)iterator.next();
				long code = IDClass.crachaCode(record);
				if (code <= 0L)
				{
					continue;
				}
				JSONArray answer = this.request("bio", new StringBuilder().append("rfid=").append(code).toString(), null);
				if (answer == null)
				{
					this.verboseERROR("Falha ao tentar obter biometria.");
					return 0;
				}
				JSONObject bio = IDClass.firstObject(answer);
				if (bio != null && bio.get("templates") is JSONArray && ((JSONArray)bio.get("templates")).size() > 0)
				{
					record.put("templates", bio.get("templates"));
					total++;
				}
			}
			return total;
		}
	}
}
