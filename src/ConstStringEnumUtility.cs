/*
 * Treats a class's public const string fields as enum-like items, reading them by reflection once
 * per type and caching the result in dict. Each item's display name comes from its
 * InspectorNameAttribute, or is the string value itself when the attribute is absent. The public
 * getters return the cached arrays, so every caller shares them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Utility
{
	static public class ConstStringEnumUtility
	{
		static Dictionary<Type, TypeData> dict = new Dictionary<Type, TypeData>();

		public class TypeData
		{
			public class ItemInfo
			{
				public string showname;
			}

			public string[] items;
			public string[] shownames;

			public Dictionary<string, ItemInfo> itemInfos = new Dictionary<string, ItemInfo>();

			public TypeData(Type type)
			{
				// IsLiteral without IsInitOnly selects const fields only; static readonly strings
				// are left out.
				var fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Static)
					.Where(field => field.IsLiteral && !field.IsInitOnly)
					.Where(field => field.FieldType == typeof(string))
					.ToArray();
				int length = fieldInfos.Length;
				this.items = new string[length];
				this.shownames = new string[length];

				for (int i = 0; i < length; i++)
				{
					var fieldInfo = fieldInfos[i];
					var value = (string)fieldInfo.GetValue(null);
					this.items[i] = value;
					var showname = fieldInfo.GetCustomAttribute<InspectorNameAttribute>()?.displayName ?? value;
					this.shownames[i] = showname;

					// itemInfos is keyed by value, so two constants with the same string keep both
					// array entries but only the later showname here.
					this.itemInfos[value] = new ItemInfo { showname = showname };
				}
			}
		}

		static TypeData GetTypeData(Type type)
		{
			if (!dict.TryGetValue(type, out var data))
			{
				data = new TypeData(type);
				dict[type] = data;
			}

			return data;
		}

		public static int GetItemCount(Type type) => GetTypeData(type).items.Length;
		public static string GetItemShowname(Type type, string key) => GetTypeData(type).itemInfos.TryGetValue(key)?.showname;
		public static string[] GetItems(Type type) => GetTypeData(type).items;
		public static string[] GetItemShowNames(Type type) => GetTypeData(type).shownames;
	}
}
