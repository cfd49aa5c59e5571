/*
 * Utils gives static minimum and maximum searches over double arrays.
 */
namespace LorviRen.Base
{
	/// <summary>
	/// Summary description for Utils.
	/// </summary>
	public class Utils
	{
		public Utils()
		{
		}

		public static double Min(double[] Values)
		{
			if (Values.Length > 0)
			{
				double min = Values[0];
				for (int i=1;i < Values.Length; i++)
				{
					if (min > Values[i])
						min = Values[i];
				}
				return min;
			}
			// An empty array gives 0, which cannot be told apart from a real result of 0.
			return 0;
		}

		public static double Max(double[] Values)
		{
			if (Values.Length > 0)
			{
				double max = Values[0];
				for (int i=1;i < Values.Length; i++)
				{
					if (max < Values[i])
						max = Values[i];
				}
				return max;
			}
			return 0;
		}
	}
}
