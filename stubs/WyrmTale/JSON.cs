// Stand-in for WyrmTale's JSON object (namespace WyrmTale), on System.Text.Json.
// fields holds the parsed object: JSON for objects, object[] for arrays, string, long or double for
// numbers, bool, null. Text that is not a JSON object leaves fields empty. The To* readers convert
// (numbers from numeric strings too); a missing key reads as "", 0, false, an empty JSON or array.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace WyrmTale
{
	public class JSON
	{
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		public object this[string key]
		{
			get { object v; fields.TryGetValue(key, out v); return v; }
			set { fields[key] = value; }
		}

		public string serialized
		{
			get { return Write(this); }
			set
			{
				fields = new Dictionary<string, object>();
				if (value == null) return;
				try
				{
					using (JsonDocument doc = JsonDocument.Parse(value))
					{
						JSON parsed = Read(doc.RootElement) as JSON;
						if (parsed != null) fields = parsed.fields;
					}
				}
				catch (JsonException) { }
			}
		}

		// A string as it is; null as "null"; anything else (number, bool, array, object) as its JSON text.
		public string ToString(string key)
		{
			object v;
			if (!fields.TryGetValue(key, out v)) return string.Empty;
			string s = v as string;
			return s ?? Write(v);
		}

		public int ToInt(string key) { return (int)ToLong(key); }

		public long ToLong(string key)
		{
			object v;
			fields.TryGetValue(key, out v);
			return Long(v);
		}

		public float ToFloat(string key)
		{
			object v;
			fields.TryGetValue(key, out v);
			return (float)Number(v);
		}

		public bool ToBoolean(string key)
		{
			object v;
			fields.TryGetValue(key, out v);
			if (v is bool) return (bool)v;
			bool b;
			if (v is string && bool.TryParse((string)v, out b)) return b;
			return Number(v) != 0;
		}

		public JSON ToJSON(string key)
		{
			object v;
			fields.TryGetValue(key, out v);
			return v as JSON ?? new JSON();
		}

		public T[] ToArray<T>(string key)
		{
			object v;
			fields.TryGetValue(key, out v);
			List<T> list = new List<T>();
			if (v is IEnumerable && !(v is string))
				foreach (object e in (IEnumerable)v)
					list.Add((T)Convert(e, typeof(T)));
			return list.ToArray();
		}

		static object Convert(object v, Type t)
		{
			if (t == typeof(JSON)) return v as JSON ?? new JSON();
			if (t == typeof(string)) return v as string ?? Write(v);
			if (t == typeof(long)) return Long(v);
			if (t == typeof(int)) return (int)Long(v);
			if (t == typeof(float)) return (float)Number(v);
			if (t == typeof(double)) return Number(v);
			if (t == typeof(bool)) return v is bool ? v : Number(v) != 0;
			return v;
		}

		static long Long(object v)
		{
			if (v is long) return (long)v;
			long l;
			if (v is string && long.TryParse(((string)v).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
			return (long)Number(v);
		}

		static double Number(object v)
		{
			if (v is string)
			{
				double d;
				return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
			}
			if (v is bool) return (bool)v ? 1 : 0;
			if (v is IConvertible && !(v is char)) return System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
			return 0;
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				JSON j = new JSON();
				foreach (JsonProperty p in e.EnumerateObject())
					j.fields[p.Name] = Read(p.Value);
				return j;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(Read(item));
				return list.ToArray();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long l;
				return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		static string Write(object v)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(w, v);
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) w.WriteNullValue();
			else if (v is JSON)
			{
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> kv in ((JSON)v).fields)
				{
					w.WritePropertyName(kv.Key);
					Write(w, kv.Value);
				}
				w.WriteEndObject();
			}
			else if (v is string) w.WriteStringValue((string)v);
			else if (v is bool) w.WriteBooleanValue((bool)v);
			else if (v is float) w.WriteNumberValue((float)v);
			else if (v is double) w.WriteNumberValue((double)v);
			else if (v is decimal) w.WriteNumberValue((decimal)v);
			else if (v is long || v is int || v is short || v is byte || v is uint || v is sbyte || v is ushort)
				w.WriteNumberValue(System.Convert.ToInt64(v));
			else if (v is ulong) w.WriteNumberValue((ulong)v);
			else if (v is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object e in (IEnumerable)v) Write(w, e);
				w.WriteEndArray();
			}
			else w.WriteStringValue(v.ToString());
		}
	}
}
