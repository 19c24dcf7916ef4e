using System;

namespace Elneto.Utilities
{
	/// <summary>
	/// Encapsulates an InSite version number
	/// </summary>
	public class InsiteVersion : IComparable
	{
		// InSite version number
		public int Major;
		public int Minor;
		public int Patch;
		public int Build;

		// constructor
		public InsiteVersion(string version, int build)
		{
			// version is Vmajor.minor.patch
			if (version.StartsWith("V") || version.StartsWith("v"))
			{
				// Drops the leading V so the first part is the major number; without a prefix the
				// string is used as is.
				version = version.Substring(1, version.Length - 1);
			}

			// The parts are split at the dots, so "V7.10.2" gives 7, 10 and 2.
			string[] parts = version.Split('.');
			Major = int.Parse(parts[0]);
			Minor = int.Parse(parts[1]);
			Patch = int.Parse(parts[2]);
			Build = build;
		}

		/// <summary>
		/// compare two InSite versions
		/// </summary>
		/// <param name="obj">version to compare to</param>
		/// <returns>1 if greater; -1 if less; 0 if equal</returns>
		public int CompareTo(object obj)
		{
			// Throws InvalidCastException if obj is not an InsiteVersion.
			InsiteVersion v2 = (InsiteVersion)obj;
			// Orders by Major, then Minor, then Patch, then Build; e.g. 2.1.0 build 5 is greater
			// than 2.0.9 build 99.
			if (Major > v2.Major ||
				((Major == v2.Major) && (Minor > v2.Minor)) ||
				((Major == v2.Major) && (Minor == v2.Minor) && (Patch > v2.Patch)) ||
				((Major == v2.Major) && (Minor == v2.Minor) && (Patch == v2.Patch) && (Build > v2.Build)))
			{
				return 1;
			}
			else if (Major < v2.Major ||
				((Major == v2.Major) && (Minor < v2.Minor)) ||
				((Major == v2.Major) && (Minor == v2.Minor) && (Patch < v2.Patch)) ||
				((Major == v2.Major) && (Minor == v2.Minor) && (Patch == v2.Patch) && (Build < v2.Build)))
			{
				return -1;
			}
			return 0;
		}
	}
}
