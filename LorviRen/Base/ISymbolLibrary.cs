using System.Collections.Specialized;
using System.Drawing;

namespace LorviRen.Base
{
	/// <summary>
	/// A library of symbols.
	/// </summary>
	public interface ISymbolLibrary
	{
		/// <summary>
		/// The name of the library.
		/// </summary>
		string Name
		{
			// Used for lookup: exactly in GetLibrary, case-insensitively as the first part of a
			// symbol name in CreateSymbol.
			get;
		}

		/// <summary>
		/// The names of the symbol groups.
		/// </summary>
		StringCollection GroupNames();

		/// <summary>
		/// The names of the symbols in a group.
		/// </summary>
		StringCollection SymbolsNames(string Group);

		/// <summary>
		/// Create a symbol by its name.
		/// </summary>
		LorviRen.Symbols.ISymbol CreateSymbol(string Name);

		/// <summary>
		/// The icon of a symbol.
		/// </summary>
		Image GetSymbolIcon(string Name);
	}
}
