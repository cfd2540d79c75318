// Stand-in for the game's HTTP game server: a loopback HttpListener keeping accounts in memory (one endpoint per Http_* class).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using ANMiniJSON;

namespace GameServer
{
	public static class Server
	{
		public static string Version = "1.0";
		public static string Url { get; private set; }

		class Account
		{
			public string id, pw, nickname, session = "", currSel = "", shopState = "";
			public int exp, totalkill, totaldeath, totalassi, totalrecord, coin, cash;
		}

		static HttpListener listener;
		static readonly object gate = new object();
		static Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		static int sessionSeq;

		public static void Start(int port)
		{
			Stop();
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			lock (gate) { accounts = new Dictionary<string, Account>(); sessionSeq = 0; }
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Url = "127.0.0.1:" + port;
			var l = listener;
			new Thread(() => Loop(l)) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public static void Stop()
		{
			if (listener != null)
			{
				try { listener.Stop(); listener.Close(); } catch (Exception) { }
				listener = null;
			}
			Url = null;
		}

		static void Loop(HttpListener l)
		{
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); } catch (Exception) { return; }
				try
				{
					string body;
					using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
					var packet = Json.Deserialize(FormField(body, "packet")) as Dictionary<string, object> ?? new Dictionary<string, object>();
					Dictionary<string, object> answer;
					lock (gate) answer = Handle(ctx.Request.Url.AbsolutePath.Trim('/'), packet);
					byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
					ctx.Response.ContentType = "application/json; charset=utf-8";
					ctx.Response.ContentLength64 = bytes.Length;
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				catch (Exception) { ctx.Response.StatusCode = 500; }
				finally { try { ctx.Response.Close(); } catch (Exception) { } }
			}
		}

		static string FormField(string form, string key)
		{
			foreach (string pair in form.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && Unescape(pair.Substring(0, eq)) == key) return Unescape(pair.Substring(eq + 1));
			}
			return null;
		}

		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		static Dictionary<string, object> R(int result) { return new Dictionary<string, object> { { "result", result } }; }

		static string S(Dictionary<string, object> q, string k) { return q.TryGetValue(k, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : ""; }

		static int I(Dictionary<string, object> q, string k) { return q.TryGetValue(k, out var v) ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : 0; }

		// result: 0 ok, 1 no account / name taken / refused, 2 wrong password, 4 id exists, 5 another session logged in, 9 unknown endpoint
		static Dictionary<string, object> Handle(string path, Dictionary<string, object> q)
		{
			string id = S(q, "id");
			accounts.TryGetValue(id, out Account a);
			switch (path)
			{
				case "version": { var r = R(0); r["version"] = Version; return r; }
				case "concheck": return R(0);
				case "login":
				{
					if (a == null) return R(1);
					if (a.pw != S(q, "pw")) return R(2);
					a.session = NewSession();
					var r = R(0); r["nickname"] = a.nickname; r["session"] = a.session; return r;
				}
				case "nickname_check": return R(NicknameTaken(S(q, "nickname")) ? 1 : 0);
				case "signup":
				{
					if (a != null) return R(4);
					string nick = S(q, "nickname");
					if (NicknameTaken(nick)) return R(1);
					a = new Account { id = id, pw = S(q, "pw"), nickname = nick, session = NewSession() };
					accounts[id] = a;
					var r = R(0); r["session"] = a.session; return r;
				}
				case "logout":
					if (a != null && a.session == S(q, "session")) a.session = "";
					return R(0);
			}
			if (a == null) return R(1);
			if (a.session == "" || a.session != S(q, "session")) return R(5);
			switch (path)
			{
				case "load_gamedata":
				{
					var r = R(0);
					r["exp"] = a.exp; r["totalkill"] = a.totalkill; r["totaldeath"] = a.totaldeath; r["totalassi"] = a.totalassi; r["totalrecord"] = a.totalrecord;
					return r;
				}
				case "save_gamedata":
					a.exp = I(q, "exp"); a.coin = I(q, "coin"); a.totalkill = I(q, "totalkill"); a.totaldeath = I(q, "totaldeath"); a.totalassi = I(q, "totalassi"); a.totalrecord = I(q, "totalrecord");
					return R(0);
				case "load_cursel": { var r = R(0); r["data"] = a.currSel; return r; }
				case "save_cursel": a.currSel = S(q, "data"); return R(0);
				case "load_coincash": { var r = R(0); r["coin"] = a.coin; r["cash"] = a.cash; return r; }
				case "save_coincash": a.coin = I(q, "coin"); a.cash = I(q, "cash"); return R(0);
				case "load_shop": { var r = R(0); r["data"] = a.shopState; return r; }
				case "save_shop": a.shopState = S(q, "data"); return R(0);
				case "inapp_validate": return R(BillingStore.Validate(S(q, "receipt")) ? 0 : 1);   // only a paid purchase's receipt validates
			}
			return R(9);
		}

		static bool NicknameTaken(string nick)
		{
			foreach (var acc in accounts.Values) if (acc.nickname == nick) return true;
			return false;
		}

		static string NewSession() { return "s" + (++sessionSeq); }
	}
}
