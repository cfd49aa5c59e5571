using System;
using System.Reflection;
using System.Collections;

namespace LorviRen.Base
{
	/// <summary>
	/// A attribute indicate a sumbollibrary class
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SymbolLibrary : Attribute
	{
		public SymbolLibrary():base(){}
	}

	/// <summary>
	/// A common provider for symbollibraries
	/// </summary>
	public class SymbolProvider
	{
		/// <summary>
		/// The loaded Symbollibraries.
		/// </summary>
		private ArrayList librarys = new ArrayList();
		/// <summary>
		/// The loaded Symbollibraries.
		/// </summary>
		public ArrayList Librarys{get{return this.librarys;}}

		/// <summary>
		/// Initializing object.
		/// </summary>
		public SymbolProvider()
		{
		}

		/// <summary>
		/// Load symbollibraries from dll
		/// </summary>
		/// <param name="LibName"></param> dllname
		/// <returns></returns>
		public void Link(string LibName)
		{
			// A missing or invalid file throws here, and GetTypes throws if any type in the
			// assembly cannot be loaded.
			Assembly assembly = Assembly.LoadFrom(LibName);
			foreach(Type t in assembly.GetTypes())
			{
				// A type needs both the attribute and an interface with the simple name
				// ISymbolLibrary; CreateInstance also needs a public parameterless constructor.
				if (t.GetCustomAttributes(typeof(SymbolLibrary),true).Length!=0)
				{
					if (t.GetInterface("ISymbolLibrary")!=null)
					{
						ISymbolLibrary S = (ISymbolLibrary)t.Assembly.CreateInstance(t.FullName);
						this.librarys.Add(S);
					}
				}
			}
		}

		public ISymbolLibrary GetLibrary(string LibName)
		{
			foreach(ISymbolLibrary lib in this.Librarys)
			{
				// Exact, case-sensitive match, unlike CreateSymbol.
				if (lib.Name == LibName)
					return lib;
			}
			return null;
		}

		/// <summary>
		/// Create a symbol from the symbollibraries
		/// </summary>
		/// <param name="SymbolName"></param> new symbol
		/// <returns></returns>
		public LorviRen.Symbols.ISymbol CreateSymbol(string SymbolName)
		{
			// A symbol name needs exactly three colon-separated parts, the first naming the
			// library; the full string is passed on to that library.
			string[] Args = SymbolName.Split(":".ToCharArray());
			if (Args.Length !=3)
				return null;
			ISymbolLibrary symlib = null;
			foreach(Object o in this.librarys)
			{
				// Case-insensitive match; if two libraries share a name the last one wins.
				if (Args[0].ToUpper() == ((ISymbolLibrary)o).Name.ToUpper())
					symlib = (ISymbolLibrary)o;
			}
			if (symlib == null)
				return null;
			return symlib.CreateSymbol(SymbolName);
		}

		public void RegisterBaseLibrary()
		{
			this.Librarys.Add(new LorviRen.Symbols.BaseLibrary());
		}
	}
}
