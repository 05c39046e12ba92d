using System;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Four-part version (Major.Minor.Build.Revision) of the product or of a database, compared
	/// part by part.
	/// </summary>
	public class ProductVersion : ICloneable, IComparable<ProductVersion>
	{
		public ProductVersion(int major, int minor) : this(major, minor, 0, 0)
		{
		}

		public ProductVersion(int major, int minor, int build, int revision)
		{
			Major = major;
			Minor = minor;
			Build = build;
			Revision = revision;
		}

		/// <summary>
		/// Reads "1.2", "1.2.3" or "1.2.3.4"; missing parts are 0.
		/// </summary>
		public ProductVersion(string version)
		{
			var v = Version.Parse(version);
			Major = v.Major;
			Minor = v.Minor;
			Build = Math.Max(v.Build, 0);
			Revision = Math.Max(v.Revision, 0);
		}

		public int Major { get; set; }
		public int Minor { get; set; }
		public int Build { get; set; }
		public int Revision { get; set; }

		public object Clone()
		{
			return new ProductVersion(Major, Minor, Build, Revision);
		}

		public int CompareTo(ProductVersion other)
		{
			if (other is null) return 1;
			int result = Major.CompareTo(other.Major);
			if (result == 0) result = Minor.CompareTo(other.Minor);
			if (result == 0) result = Build.CompareTo(other.Build);
			if (result == 0) result = Revision.CompareTo(other.Revision);
			return result;
		}

		public override bool Equals(object obj)
		{
			return obj is ProductVersion other && CompareTo(other) == 0;
		}

		public override int GetHashCode()
		{
			return ((Major * 397 ^ Minor) * 397 ^ Build) * 397 ^ Revision;
		}

		public override string ToString()
		{
			return string.Format("{0}.{1}.{2}.{3}", Major, Minor, Build, Revision);
		}

		private static int Compare(ProductVersion a, ProductVersion b)
		{
			if (a is null) return b is null ? 0 : -1;
			return a.CompareTo(b);
		}

		public static bool operator ==(ProductVersion a, ProductVersion b) => Compare(a, b) == 0;
		public static bool operator !=(ProductVersion a, ProductVersion b) => Compare(a, b) != 0;
		public static bool operator <(ProductVersion a, ProductVersion b) => Compare(a, b) < 0;
		public static bool operator >(ProductVersion a, ProductVersion b) => Compare(a, b) > 0;
		public static bool operator <=(ProductVersion a, ProductVersion b) => Compare(a, b) <= 0;
		public static bool operator >=(ProductVersion a, ProductVersion b) => Compare(a, b) >= 0;
	}
}
