// Stand-in for Unity's JsonUtility: the host engine is not on this machine; only what the game
// calls. Like Unity it maps public fields (nested classes, arrays, List<T>, enums as numbers);
// unknown keys are ignored, missing keys keep the field's default, properties and dictionaries are
// left alone. Numbers sent as strings (and the reverse) are converted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Maps JSON text to and from objects through System.Text.Json. FromJson parses the document,
	/// builds the target and fills it field by field with Read, which recurses into nested objects
	/// and arrays. When a value will not convert, Read leaves that field untouched. ToJson walks
	/// the same field list with WriteObject and WriteValue.
	/// </summary>
	public static class JsonUtility
	{
		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		internal static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				object target = Create(type);
				Fill(target, doc.RootElement);
				return target;
			}
		}

		public static string ToJson(object obj)
		{
			if (obj == null)
				return "";
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(writer, obj, 0);
			return System.Text.Encoding.UTF8.GetString(stream.ToArray());
		}

		// Public instance fields that are not readonly or [NonSerialized], base class fields first.
		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				List<FieldInfo> own = new List<FieldInfo>();
				// Private fields marked [SerializeField] are not picked up here, unlike Unity,
				// which maps them too.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized)
						own.Add(f);
				fields.InsertRange(0, own);
			}
			return fields;
		}

		static object Create(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		static bool IsSkipped(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer;
		}

		static void Fill(object target, JsonElement obj)
		{
			Dictionary<string, FieldInfo> byName = new Dictionary<string, FieldInfo>();
			foreach (FieldInfo f in Fields(target.GetType()))
				byName[f.Name] = f;
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				FieldInfo f;
				if (!byName.TryGetValue(p.Name, out f))
					continue;
				bool ok;
				object value = Read(p.Value, f.FieldType, out ok);
				if (ok)
					f.SetValue(target, value);
			}
		}

		static object Read(JsonElement e, Type t, out bool ok)
		{
			ok = true;
			JsonValueKind kind = e.ValueKind;
			if (kind == JsonValueKind.Null && !t.IsValueType)
				return null;
			if (t == typeof(string))
			{
				if (kind == JsonValueKind.String)
					return e.GetString();
				if (kind == JsonValueKind.Number || kind == JsonValueKind.True || kind == JsonValueKind.False)
					return e.GetRawText();
			}
			else if (t == typeof(bool))
			{
				if (kind == JsonValueKind.True || kind == JsonValueKind.False)
					return kind == JsonValueKind.True;
				double d;
				if (Number(e, out d))
					return d != 0;
				bool b;
				if (kind == JsonValueKind.String && bool.TryParse(e.GetString(), out b))
					return b;
			}
			else if (t.IsEnum)
			{
				double d;
				if (Number(e, out d))
					return Enum.ToObject(t, (long)d);
				object named;
				if (kind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), out named))
					return named;
			}
			else if (t.IsPrimitive || t == typeof(decimal))
			{
				long whole;
				if (kind == JsonValueKind.Number && e.TryGetInt64(out whole) && t != typeof(float) && t != typeof(double) && t != typeof(decimal))
					return Convert.ChangeType(whole, t, CultureInfo.InvariantCulture);
				double d;
				if (t != typeof(char) && Number(e, out d))
					return Convert.ChangeType(t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? d : Math.Truncate(d), t, CultureInfo.InvariantCulture);
			}
			else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				if (kind == JsonValueKind.Array)
				{
					Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
					foreach (JsonElement element in e.EnumerateArray())
					{
						bool itemOk;
						object value = Read(element, item, out itemOk);
						list.Add(itemOk ? value : (item.IsValueType ? Activator.CreateInstance(item) : null));
					}
					if (!t.IsArray)
						return list;
					Array array = Array.CreateInstance(item, list.Count);
					list.CopyTo(array, 0);
					return array;
				}
			}
			else if (!IsSkipped(t) && kind == JsonValueKind.Object)
			{
				object nested = Create(t);
				Fill(nested, e);
				return nested;
			}
			ok = false;
			return null;
		}

		static bool Number(JsonElement e, out double d)
		{
			if (e.ValueKind == JsonValueKind.Number)
				return e.TryGetDouble(out d);
			d = 0;
			return e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
		{
			writer.WriteStartObject();
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				// Fields whose class type lacks [Serializable] are still written here (and read by
				// Fill), unlike Unity, which skips them.
				if (IsSkipped(f.FieldType) || (depth >= 10 && IsNested(f.FieldType)))
					continue;
				writer.WritePropertyName(f.Name);
				WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
			}
			writer.WriteEndObject();
		}

		static bool IsNested(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && t != typeof(decimal);
		}

		static void WriteValue(Utf8JsonWriter writer, object value, Type t, int depth)
		{
			if (t == typeof(string))
				writer.WriteStringValue((string)value ?? "");
			else if (t == typeof(bool))
				writer.WriteBooleanValue((bool)value);
			else if (t.IsEnum || t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(ushort) || t == typeof(uint))
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (t == typeof(ulong))
				writer.WriteNumberValue((ulong)value);
			else if (t == typeof(float))
				writer.WriteNumberValue((float)value);
			else if (t == typeof(double))
				writer.WriteNumberValue((double)value);
			else if (t == typeof(decimal))
				writer.WriteNumberValue((decimal)value);
			else if (t == typeof(char))
				writer.WriteStringValue(value.ToString());
			else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				writer.WriteStartArray();
				if (value != null && !IsSkipped(item))
					foreach (object element in (IEnumerable)value)
						WriteValue(writer, element, item, depth + 1);
				writer.WriteEndArray();
			}
			else
				WriteObject(writer, value ?? Create(t), depth + 1);
		}
	}
}
