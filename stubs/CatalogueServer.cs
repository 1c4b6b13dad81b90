// Stand-in for the online catalogue's server (not rebuilt): a small HTTP listener on 127.0.0.1 taking
// LihServerCommunication's form posts. cmd=shareTrack keeps the files in its folder as N.seq / N.seb
// and answers the next id (after the highest kept there), cmd=reportPlay answers ok, anything else
// answers error.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class CatalogueServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string folder;
	int lastId;
	public readonly Dictionary<int, NameValueCollection> tracks = new Dictionary<int, NameValueCollection>();
	public readonly List<NameValueCollection> plays = new List<NameValueCollection>();
	public string Url { get; private set; }

	public CatalogueServer(string folder)
	{
		this.folder = folder;
		Directory.CreateDirectory(folder);
		foreach (string file in Directory.GetFiles(folder, "*.seq"))
			if (int.TryParse(Path.GetFileNameWithoutExtension(file), out int id))
				lastId = Math.Max(lastId, id);
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			byte[] answer = Encoding.UTF8.GetBytes(Answer(HttpUtility.ParseQueryString(body)));
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}
	}

	string Answer(NameValueCollection form)
	{
		lock (tracks)
		{
			switch (form["cmd"])
			{
			case "shareTrack":
				tracks[++lastId] = form;
				File.WriteAllText(Path.Combine(folder, lastId + ".seq"), form["seq"]);
				File.WriteAllText(Path.Combine(folder, lastId + ".seb"), form["seb"]);
				return "[{\"id_musicTrack\":\"" + lastId + "\"}]";
			case "reportPlay":
				plays.Add(form);
				return "ok";
			default:
				return "error";
			}
		}
	}

	public void Dispose() { listener.Close(); }
}
