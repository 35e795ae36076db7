/// <summary>
/// Four ints, a to d (four card indices); the indexer sets them in that order.
/// </summary>
public struct Vector4Int {
	public int a;
	public int b;
	public int c;
	public int d;

	/// <summary>
	/// Each read builds a new all-zero value, the same as default(Vector4Int).
	/// </summary>
	public static Vector4Int zero { get { return new Vector4Int(0, 0, 0, 0); } }

	public Vector4Int(int a, int b, int c, int d) {
		this.a = a;
		this.b = b;
		this.c = c;
		this.d = d;
	}

	/// <summary>
	/// The indexer is write-only: v[2] = 7 sets c, and any index outside 0 to 3 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int this[int i] {
		set {
			switch (i) {
			case 0: a = value; break;
			case 1: b = value; break;
			case 2: c = value; break;
			case 3: d = value; break;
			default: throw new System.IndexOutOfRangeException();
			}
		}
	}

	/// <summary>
	/// Values are equal only when all four fields match in place, so (1,2,3,4) and (4,3,2,1)
	/// differ.
	/// </summary>
	public static bool operator ==(Vector4Int l, Vector4Int r) {
		return l.a == r.a && l.b == r.b && l.c == r.c && l.d == r.d;
	}

	public static bool operator !=(Vector4Int l, Vector4Int r) {
		return !(l == r);
	}

	/// <summary>
	/// Returns false for null or for any other type.
	/// </summary>
	public override bool Equals(object o) {
		return o is Vector4Int && this == (Vector4Int)o;
	}

	public override int GetHashCode() {
		return System.HashCode.Combine(a, b, c, d);
	}
}
