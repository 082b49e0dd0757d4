/*
 * Millirad stores a float in thousandths of a Rad, mirroring Centirad and Rad. Explicit casts
 * scale by 10 to Centirad and by 1000 to Rad, and mixed operators convert the right operand into
 * Millirad before adding or subtracting. The default value is 0 mRad.
 */
namespace Fendavex.RundownExperiment.Utilities.Units
{
	using UnityEngine;

	public struct Millirad
	{
		private readonly float value;
		public float Value => value;

		private Millirad(float value)
		{
			this.value = value;
		}

		public override string ToString()
		{
			return ToString(false);
		}

		public string ToString(bool simplify)
		{
			// From 10 mRad up, simplifying moves to Centirad, which may move on again to Rad. For
			// example, 15 mRad prints "1.5 cRad", while 2500 mRad goes to 250 cRad and prints "2.5
			// Rad".
			if (simplify && Mathf.Abs(value) >= 10)
			{
				return ((Centirad)this).ToString(true);
			}
			else return value.ToString() + " mRad";
		}

		public static explicit operator Millirad(float value) { return new Millirad(value); }
		public static explicit operator Millirad(int value) { return new Millirad(value); }

		public static explicit operator float(Millirad value) { return value.value; }
		/// <summary>
		/// The int cast truncates toward zero, so 2.9 mRad gives 2 and -2.9 mRad gives -2.
		/// </summary>
		public static explicit operator int(Millirad value) { return (int)value.value; }

		public static explicit operator Millirad(Centirad rad) { return new Millirad(rad.Value * 10f); }
		public static explicit operator Millirad(Rad rad) { return new Millirad(rad.Value * 1000f); }

		public static Millirad operator +(Millirad lhs, Millirad rhs) { return new Millirad(lhs.value + rhs.value); }
		public static Millirad operator +(Millirad lhs, Centirad rhs) { return new Millirad(lhs.value + ((Millirad)rhs).value); }
		public static Millirad operator +(Millirad lhs, Rad rhs) { return new Millirad(lhs.value + ((Millirad)rhs).value); }

		public static Millirad operator -(Millirad lhs, Millirad rhs) { return new Millirad(lhs.value - rhs.value); }
		public static Millirad operator -(Millirad lhs, Centirad rhs) { return new Millirad(lhs.value - ((Millirad)rhs).value); }
		public static Millirad operator -(Millirad lhs, Rad rhs) { return new Millirad(lhs.value - ((Millirad)rhs).value); }
	}
}
