/*
 * Both static methods return the Type they are given, unchanged.
 */
using System;

namespace Pathfinding.WindowsStore {
	public class WindowsStoreCompatibility {
		public static Type GetTypeFromInfo (Type type) {
			return type;
		}

		public static Type GetTypeInfo (Type type) {
			return type;
		}
	}
}
