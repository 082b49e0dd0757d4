/*
 * Rad stores a float radiation amount in whole Rad. Explicit casts divide Millirad by 1000 and
 * Centirad by 100, and mixed operators convert the right operand to Rad first. For example, 1 Rad
 * plus (Centirad)50 gives 1.5 Rad.
 */
namespace Fendavex.RundownExperiment.Utilities.Units
{
	using UnityEngine;

	public struct Rad
	{
		private readonly float value;
		public float Value => value;

		private Rad(float value)
		{
			this.value = value;
		}

        public override string ToString()
        {
			return ToString(false);
        }

		public string ToString(bool simplify)
		{
			// Simplifying goes down only one step. Below 1 Rad the value prints as Centirad, so
			// 0.5 Rad shows "50 cRad" rather than Millirad. Centirad does not hand the value back,
			// because its magnitude is then under 100.
			if (simplify && Mathf.Abs(value) < 1f)
			{
				return ((Centirad)this).ToString(true);
			}
			else return value.ToString() + " Rad";
		}

		public static explicit operator Rad(float value) { return new Rad(value); }
		public static explicit operator Rad(int value) { return new Rad(value); }

		public static explicit operator float(Rad value) { return value.value; }
		public static explicit operator int(Rad value) { return (int)value.value; }

		public static explicit operator Rad(Millirad value) { return new Rad(value.Value / 1000f); }
		public static explicit operator Rad(Centirad value) { return new Rad(value.Value / 100f); }

		public static Rad operator +(Rad lhs, Millirad rhs) { return new Rad(lhs.value + ((Rad)rhs).Value); }
		public static Rad operator +(Rad lhs, Centirad rhs) { return new Rad(lhs.value + ((Rad)rhs).Value); }
		public static Rad operator +(Rad lhs, Rad rhs) { return new Rad(lhs.value + rhs.value); }

		public static Rad operator -(Rad lhs, Millirad rhs) { return new Rad(lhs.value - ((Rad)rhs).value); }
		public static Rad operator -(Rad lhs, Centirad rhs) { return new Rad(lhs.value - ((Rad)rhs).value); }
		public static Rad operator -(Rad lhs, Rad rhs) { return new Rad(lhs.value - rhs.value); }
	}
}
