/*
 * Caches the names, values and display names of each enum type, built once by reflection in
 * GetInfo and stored in enumInfos. Display names come from InspectorNameAttribute when it is
 * present, or else the member name. The getters return the cached arrays themselves, so callers
 * must not modify them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Utility
{
	static public class EnumEX
	{
		struct EnumInfo
		{
			public string[] names;
			public string[] showNames;
			public Array values;
			public Dictionary<string, string> showNameDict;
		}

		static Dictionary<Type, EnumInfo> enumInfos = new Dictionary<Type, EnumInfo>();

		static EnumInfo GetInfo(Type type)
		{
			//若此枚举的信息未缓存，则缓存
			if (!enumInfos.TryGetValue(type, out var info))
			{
				info = new EnumInfo();
				info.names = Enum.GetNames(type);
				info.values = Enum.GetValues(type);

				info.showNames = info.names
					.Select(name => (name, field: type.GetField(name)))
					.Select(a => (a, att: a.field.GetCustomAttribute<InspectorNameAttribute>()))
					.Select(a => a.att?.displayName ?? a.a.name)
					.ToArray();
				// The dictionary is keyed by member name, and GetShowName looks up
				// enumItem.ToString(), so a value without a single named member (a flags
				// combination or an undefined number) throws KeyNotFoundException.
				info.showNameDict = Enumerable.Range(0, info.names.Length)
					.ToDictionary(i => info.names[i], i => info.showNames[i]);

				enumInfos[type] = info;
			}

			return info;
		}

		static public string[] GetNames(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			if (!type.IsEnum) throw new Exception("Type must be an enum type");
			return GetInfo(type).names;
		}
		static public string[] GetNames<TEnum>()
			where TEnum : Enum => GetNames(typeof(TEnum));

		static public string[] GetShowNames(Type type)
		{
			if (!type.IsEnum) throw new Exception("Type must be an enum type");
			return GetInfo(type).showNames;
		}
		static public string GetShowName(Enum enumItem)
			=> GetInfo(enumItem.GetType()).showNameDict[enumItem.ToString()];
		static public string[] GetShowNames<TEnum>()
			where TEnum : Enum => GetShowNames(typeof(TEnum));

		static public Array GetValues(Type type)
		{
			if (!type.IsEnum) throw new Exception("Type must be an enum type");
			return GetInfo(type).values;
		}
		/// <summary>
		/// The cast holds because Enum.GetValues returns an array of the enum type itself.
		/// </summary>
		static public TEnum[] GetValues<TEnum>()
			where TEnum : Enum => (TEnum[])GetValues(typeof(TEnum));
	}
}
