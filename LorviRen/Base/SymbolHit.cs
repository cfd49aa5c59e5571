namespace LorviRen.Base
{
	/// <summary>
	/// Z1 and Z2 are the minimum and maximum depth of a pick hit; Names holds the uint pick names,
	/// which SymbolList.Draw sets to list indices.
	/// </summary>
	public class SymbolHit
	{
		/// <summary>
		/// Minimum forcus
		/// </summary>
		private double z1;

		/// <summary>
		/// Minimum forcus
		/// </summary>
		public double Z1
		{
			get{return z1;}
			set{z1=value;}
		}

		/// <summary>
		/// Maximum forcus
		/// </summary>
		private double z2;

		/// <summary>
		/// Maximum forcus
		/// </summary>
		public double Z2
		{
			get{return z2;}
			set{z2=value;}
		}

		/// <summary>
		/// The Names of the selected symbols
		/// </summary>
		private uint[] names;

		/// <summary>
		/// The Names of the selected symbols
		/// </summary>
		public uint[] Names
		{
			get{return this.names;}
			set{this.names = value;}
		}

		public SymbolHit()
		{
		}
	}
}
