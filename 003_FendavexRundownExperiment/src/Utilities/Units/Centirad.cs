/*
 * Centirad wraps a float radiation amount in hundredths of a Rad. Explicit casts convert it to and
 * from Millirad by a factor of 10 and Rad by a factor of 100. Mixed addition and subtraction first
 * cast the right operand to Centirad, so the result always keeps the left operand's unit.
 */
namespace Fendavex.RundownExperiment.Utilities.Units
{
	using UnityEngine;

	public struct Centirad
	{
		private readonly float value;
		public float Value => value;

		private Centirad(float value)
		{
			this.value = value;
		}

		public override string ToString()
		{
			return ToString(false);
		}

		public string ToString(bool simplify)
		{
			// Simplifying hands large values up to Rad. For example, 250 cRad becomes 2.5 Rad, and
			// because that magnitude is at least 1, Rad prints "2.5 Rad" without coming back here.
			// Float formatting follows the current culture.
			if (simplify && Mathf.Abs(value) >= 100)
			{
				return ((Rad)this).ToString(true);
			}
			else return value.ToString() + " cRad";
		}

		public static explicit operator Centirad(float value) { return new Centirad(value); }
		public static explicit operator Centirad(int value) { return new Centirad(value); }

		public static explicit operator float(Centirad value) { return value.value; }
		public static explicit operator int(Centirad value) { return (int)value.value; }

		public static explicit operator Centirad(Millirad rad) { return new Centirad(rad.Value / 10f); }
		public static explicit operator Centirad(Rad rad) { return new Centirad(rad.Value * 100f); }

		public static Centirad operator +(Centirad lhs, Millirad rhs) { return new Centirad(lhs.value + ((Centirad)rhs).value); }
		public static Centirad operator +(Centirad lhs, Centirad rhs) { return new Centirad(lhs.value + rhs.value); }
		public static Centirad operator +(Centirad lhs, Rad rhs) { return new Centirad(lhs.value + ((Centirad)rhs).value); }

		public static Centirad operator -(Centirad lhs, Millirad rhs) { return new Centirad(lhs.value - ((Centirad)rhs).value); }
		public static Centirad operator -(Centirad lhs, Centirad rhs) { return new Centirad(lhs.value - rhs.value); }
		public static Centirad operator -(Centirad lhs, Rad rhs) { return new Centirad(lhs.value - ((Centirad)rhs).value); }
	}
}
