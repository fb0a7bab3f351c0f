/*
 * Validation helpers built on IValidatable: a single object is checked with IsValid, a sequence
 * item by item.
 */
using System.Collections.Generic;


namespace Utility
{
	public static class ValidatableUtility
	{
		/// <summary>
		/// A null sequence fails; null items fail unless allowed; items that are not IValidatable
		/// pass without checks.
		/// </summary>
		public static bool ValidateItems(this System.Collections.IEnumerable list, bool allowItemNull = false)
		{
			if (list == null)
				return false;

			foreach (object item in list)
			{
				if (item == null && !allowItemNull)
					return false;

				if (item is IValidatable validatable)
				{
					if (!validatable.Validate(false))
						return false;
				}
			}
			return true;
		}

		public static bool Validate(this IValidatable obj, bool allowNull = false)
		{
			if (obj == null)
				return allowNull;

			return obj.IsValid();
		}
	}
}
