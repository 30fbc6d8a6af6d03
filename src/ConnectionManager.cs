using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The game server client: a SockJS session over a WebSocket for pushed messages, and HTTP
/// requests for the REST calls. Network work runs on background tasks; every callback and socket
/// message is handed over to the main thread and run from Update.
/// An HTTP error is logged and the callback gets "" (never the error body), so the parsers'
/// own empty/-1 paths run.
/// </summary>
public class ConnectionManager : MonoBehaviour
{
	public string serverUrl = "http://127.0.0.1:8080";

	public event ResponseActionDelegate OnSocketMessageReceived;

	protected ConcurrentQueue<Action> mainThreadActions = new ConcurrentQueue<Action>();

	protected ClientWebSocket socket;
	protected volatile bool isSocketRunning;
	protected bool isSocketOpen;
	protected List<string> pendingMessages = new List<string>();
	protected Task sendChain = Task.CompletedTask;

	void Update()
	{
		Action action;
		while (mainThreadActions.TryDequeue(out action))
		{
			action();
		}
	}

	void OnDestroy()
	{
		if (socket != null)
		{
			socket.Abort();
		}
	}

	#region Socket

	public void Init()
	{
		if (isSocketRunning)
		{
			return;
		}

		System.Random random = new System.Random();
		const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
		StringBuilder sessionName = new StringBuilder();
		for (int i = 0; i < 8; i++)
		{
			sessionName.Append(chars[random.Next(chars.Length)]);
		}
		string url = string.Format("{0}/socket/{1}/{2}/websocket",
			serverUrl.Replace("https://", "wss://").Replace("http://", "ws://"), random.Next(1000).ToString("000"), sessionName);

		isSocketRunning = true;
		isSocketOpen = false;
		socket = new ClientWebSocket();
		Logger.Log("Connecting " + url, LoggingType.Socks);
		ClientWebSocket ws = socket;
		Task.Run(() => RunSocket(ws, new Uri(url)));
	}

	protected async Task RunSocket(ClientWebSocket ws, Uri uri)
	{
		try
		{
			await ws.ConnectAsync(uri, CancellationToken.None);
			byte[] buffer = new byte[8192];
			while (ws.State == WebSocketState.Open)
			{
				MemoryStream frame = new MemoryStream();
				WebSocketReceiveResult result;
				do
				{
					result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					frame.Write(buffer, 0, result.Count);
				}
				while (!result.EndOfMessage);

				if (result.MessageType == WebSocketMessageType.Close)
				{
					break;
				}
				OnFrameReceived(Encoding.UTF8.GetString(frame.ToArray()));
			}
		}
		catch (Exception e)
		{
			mainThreadActions.Enqueue(() => Logger.LogError("Socket error: " + e.Message, LoggingType.Socks));
		}

		mainThreadActions.Enqueue(() =>
		{
			Logger.Log("Socket closed", LoggingType.Socks);
			if (socket == ws)
			{
				isSocketOpen = false;
			}
		});
		isSocketRunning = false;
	}

	/// <summary>
	/// SockJS frames: "o" open, "h" heartbeat, a[...] messages, c[...] close. Runs on the socket task.
	/// </summary>
	protected void OnFrameReceived(string frame)
	{
		if (frame.Length == 0)
		{
			return;
		}

		switch (frame[0])
		{
			case 'o':
				mainThreadActions.Enqueue(OnSocketOpened);
				break;
			case 'a':
				string[] messages = JsonSerializer.Deserialize<string[]>(frame.Substring(1));
				foreach (string message in messages)
				{
					mainThreadActions.Enqueue(() =>
					{
						Logger.Log("<< " + message, LoggingType.Socks);
						if (OnSocketMessageReceived != null)
						{
							OnSocketMessageReceived(message);
						}
					});
				}
				break;
			case 'c':
				mainThreadActions.Enqueue(() => Logger.LogWarning("Socket closed by server " + frame.Substring(1), LoggingType.Socks));
				break;
		}
	}

	protected void OnSocketOpened()
	{
		Logger.Log("Socket open", LoggingType.Socks);
		isSocketOpen = true;
		foreach (string message in pendingMessages)
		{
			SendFrame(message);
		}
		pendingMessages.Clear();
	}

	/// <summary>
	/// Messages sent before the socket is open wait and go out, in order, once it opens.
	/// </summary>
	public void SendSockjsMessage(string message)
	{
		if (!isSocketOpen)
		{
			Logger.Log("Queued " + message, LoggingType.Socks);
			pendingMessages.Add(message);
			return;
		}
		SendFrame(message);
	}

	protected void SendFrame(string message)
	{
		Logger.Log(">> " + message, LoggingType.Socks);
		ClientWebSocket ws = socket;
		byte[] frame = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new string[] { message }));
		// Chained so that sends never overlap and keep their order.
		sendChain = sendChain.ContinueWith(t => ws.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap()
			.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					mainThreadActions.Enqueue(() => Logger.LogError("Send failed: " + message + " " + t.Exception.GetBaseException().Message, LoggingType.Socks));
				}
			});
	}

	#endregion

	#region HTTP

	public void Get(string path, ResponseActionDelegate callback)
	{
		GetRaw(serverUrl + path, callback);
	}

	public void Post(string path, byte[] data, ResponseActionDelegate callback)
	{
		PostRaw(serverUrl + path, data, callback);
	}

	public void GetRaw(string url, ResponseActionDelegate callback)
	{
		Logger.Log("GET " + url, LoggingType.REST);
		Request(url, null, callback);
	}

	public void PostRaw(string url, byte[] data, ResponseActionDelegate callback)
	{
		Logger.Log("POST " + url + " " + Encoding.UTF8.GetString(data), LoggingType.REST);
		Request(url, data, callback);
	}

	/// <summary>
	/// A GET when data is null, otherwise a form-encoded POST.
	/// </summary>
	protected void Request(string url, byte[] data, ResponseActionDelegate callback)
	{
		Task.Run(() =>
		{
			string response;
			try
			{
				using (CookieAwareWebClient client = new CookieAwareWebClient())
				{
					byte[] reply;
					if (data == null)
					{
						reply = client.DownloadData(url);
					}
					else
					{
						client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
						reply = client.UploadData(url, "POST", data);
					}
					response = Encoding.UTF8.GetString(reply);
				}
			}
			catch (WebException e)
			{
				mainThreadActions.Enqueue(() => Logger.LogError("HTTP error " + url + " : " + e.Message, LoggingType.REST));
				response = string.Empty;
			}

			mainThreadActions.Enqueue(() =>
			{
				Logger.Log(url + " -> " + response, LoggingType.REST);
				if (callback != null)
				{
					callback(response);
				}
			});
		});
	}

	#endregion
}
