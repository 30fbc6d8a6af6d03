// A user's actions, one a line, carried out on the scene through the engine stand-in's frame loop:
//   wait <seconds>                    run the frame loop
//   until <log text> [seconds]        run frames until a new log line holds the text (fails after the time)
//   tap <Target>.<Method> [args]      call what a scene button wired to that component calls
//   set <Target>.<field[.field]> <v>  what the user types into a field
//   drag hand:<i> answer              drag a hand card onto the answer slot (Input, Physics, DragController)
//   play                              play the running game to its end: answer or judge with the first
//                                     card each round, then tap the next-round button
//   key <KeyCode> [<KeyCode>...]      press keys together for one frame
//   pause | resume                    the app goes to the background and back
//   camera-test                       open the camera test screen
//   quit
// A target is a component type name, or "ObjectName/TypeName" for one object of several, or
// "hand:<i>/TypeName" for one on a card in the hand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Example
{
	public class Commands
	{
		readonly Scene scene;
		readonly LogTee log;
		int mark;

		public Commands(Scene scene, LogTee log)
		{
			this.scene = scene;
			this.log = log;
			mark = log.Count;
		}

		/// <summary>Carries out one line; returns false on quit. Throws when the action can't be done.</summary>
		public bool Run(string line)
		{
			string[] words = Split(line);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			Console.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "wait": Host.Run(Number(words[1])); break;
				case "until": Await(words.Length > 2 ? Number(words[2]) : 30f, words[1]); break;
				case "play": Play(); break;
				case "tap": Tap(words[1], words.Skip(2).ToArray()); break;
				case "set": Set(words[1], words[2]); break;
				case "drag": Drag(words[1]); break;
				case "key":
					KeyCode[] keys = words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray();
					foreach (KeyCode k in keys) Input.SetKey(k, true);
					Host.Step();
					foreach (KeyCode k in keys) Input.SetKey(k, false);
					Host.Step();
					break;
				case "pause": Host.SetPaused(true); Host.Step(); break;
				case "resume": Host.SetPaused(false); Host.Step(); break;
				case "camera-test": scene.cameraTest.gameObject.SetActive(true); Host.Step(); break;
				case "quit": return false;
				default: throw new InvalidOperationException("unknown command " + words[0]);
			}
			return true;
		}

		/// <summary>Runs frames until a log line since the last one awaited holds one of the texts.</summary>
		string Await(float timeout, params string[] texts)
		{
			int found = -1;
			string which = null;
			Func<bool> seen = () =>
			{
				found = -1;
				foreach (string text in texts)
				{
					int at = log.IndexOf(text, mark);
					if (at >= 0 && (found < 0 || at < found)) { found = at; which = text; }
				}
				return found >= 0;
			};
			if (!Host.RunUntil(seen, timeout))
				throw new InvalidOperationException("no log line with \"" + string.Join("\" or \"", texts) + "\" in " + timeout + " s");
			mark = found + 1;
			return which;
		}

		void Play()
		{
			const string ended = "Event SessionEnded";
			while (true)
			{
				string start = Await(60, "PLAYER ANSWER PHASE", "JUDGE ANSWER PHASE", ended);
				if (start == ended) break;
				if (start == "JUDGE ANSWER PHASE") Await(60, "JUDGE JUDGE PHASE");
				Host.RunUntil(() => scene.hand.cards.Count > 0 && !scene.hand.isTransitionInProgress && scene.hand.cards[0].card.draggableCard.isActive && scene.hand.cards[0].card.cardState == CardState.InHand, 30);
				Drag("hand:0");
				if (Await(60, "Event RewardShown", ended) == ended) break;
				Tap("GameplayManager.OnNextRoundPressed", new string[0]);
			}
		}

		static string[] Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			foreach (char c in line.Trim())
			{
				if (c == '"') { quoted = !quoted; word = word ?? new StringBuilder(); }
				else if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
				else (word = word ?? new StringBuilder()).Append(c);
			}
			if (word != null) words.Add(word.ToString());
			return words.ToArray();
		}

		static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		Component Find(string target)
		{
			string objectName = null;
			if (target.Contains('/'))
			{
				objectName = target.Substring(0, target.IndexOf('/'));
				target = target.Substring(target.IndexOf('/') + 1);
			}
			IEnumerable<Component> all = UnityEngine.Object.FindObjectsOfType<Component>();
			if (objectName != null && objectName.StartsWith("hand:"))
			{
				all = scene.hand.cards[int.Parse(objectName.Substring(5))].GetComponentsInChildren<Component>();
				objectName = null;
			}
			Component found = all.FirstOrDefault(c =>
				c.GetType().Name == target && (objectName == null || c.gameObject.name == objectName));
			if (found == null) throw new InvalidOperationException("no active " + target);
			return found;
		}

		void Tap(string call, string[] args)
		{
			int dot = call.LastIndexOf('.');
			Component target = Find(call.Substring(0, dot));
			string name = call.Substring(dot + 1);
			MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.First(m => m.Name == name && m.GetParameters().Length == args.Length);
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[args.Length];
			for (int i = 0; i < args.Length; i++) values[i] = Convert(args[i], parameters[i].ParameterType);
			method.Invoke(method.IsStatic ? null : target, values);
			Host.Step();
		}

		void Set(string path, string value)
		{
			string[] parts = path.Split('.');
			object owner = Find(parts[0]);
			for (int i = 1; i < parts.Length; i++)
			{
				const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
				FieldInfo field = owner.GetType().GetField(parts[i], flags);
				PropertyInfo property = field == null ? owner.GetType().GetProperty(parts[i], flags) : null;
				if (i < parts.Length - 1) owner = field != null ? field.GetValue(owner) : property.GetValue(owner);
				else if (field != null) field.SetValue(owner, Convert(value, field.FieldType));
				else property.SetValue(owner, Convert(value, property.PropertyType));
			}
		}

		static object Convert(string text, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, text);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>Presses on a hand card, moves the pointer onto the answer slot and lets go.</summary>
		void Drag(string from)
		{
			int index = int.Parse(from.Substring(from.IndexOf(':') + 1));
			List<CardTransform> cards = scene.hand.cards;
			if (index >= cards.Count) throw new InvalidOperationException("the hand holds " + cards.Count + " cards");
			Camera camera = scene.gameplayCamera;
			Vector3 start = camera.WorldToScreenPoint(cards[index].card.transform.position);
			Vector3 end = camera.WorldToScreenPoint(scene.answers.area.transform.position);
			Input.SetMouse(start, true);
			Console.WriteLine("drag card " + cards[index].card.id + " onto the answer slot");
			Host.Step();
			// Up out of the fan first, as a finger pulls a card, then across to the slot.
			Vector3 up = new Vector3(start.x, end.y, start.z);
			for (int i = 1; i <= 10; i++)
			{
				Input.SetMouse(i <= 5 ? start + (up - start) * (i / 5f) : up + (end - up) * ((i - 5) / 5f), true);
				Host.Step();
			}
			Input.SetMouse(end, false);
			Host.Step();
		}
	}

	/// <summary>Passes the program's output on and keeps its lines, so a step can wait for one.</summary>
	public class LogTee : TextWriter
	{
		readonly TextWriter inner;
		readonly List<string> lines = new List<string>();
		readonly StringBuilder current = new StringBuilder();

		public LogTee(TextWriter inner)
		{
			this.inner = inner;
		}

		public override Encoding Encoding { get { return inner.Encoding; } }

		public override void Write(char value)
		{
			inner.Write(value);
			lock (lines)
			{
				if (value == '\n') { lines.Add(current.ToString()); current.Clear(); }
				else if (value != '\r') current.Append(value);
			}
		}

		public int IndexOf(string text, int from)
		{
			lock (lines)
			{
				for (int i = from; i < lines.Count; i++)
					if (lines[i].Contains(text) && !lines[i].StartsWith("> ")) return i;
				return -1;
			}
		}

		public int Count { get { lock (lines) return lines.Count; } }
	}
}
