using System;
using CsGL.OpenGL;

namespace LorviRen.Base
{
	/// <summary>
	/// Klasa wrappera dla funkcji napisanych w c.
	/// </summary>
	public class DisplayList : IDisposable
	{
		#region Fields (3) 

		/// <summary>
		/// Set between glNewList and glEndList, so EndCompile can refuse an unmatched call.
		/// </summary>
		private bool	compileProgress;
		protected uint	listBase;
		private int		size;

		#endregion Fields 

		#region Constructors (2) 

		/// <summary>
		/// Tworzy pusta display liste
		/// </summary>
		public DisplayList()
		{
			this.size = 0;
			this.listBase = 0;
		}


		/// <summary>
		/// Tworzy nowa destplay liste o zadanej dlugosci.
		/// </summary>
		/// <exception cref="Exception">
		/// Nie mozna utworzyc nowej display listy
		///  </exception>
		public DisplayList(int size)
		{
			// Throws if OpenGL cannot allocate the names, for example when no rendering context is
			// current.
			this.CreateList(size);
		}


		#endregion Constructors 

		#region Properties (2) 

		/// <summary>
		/// Zwraca adres bazowy display liste, ostot mozna wywolac wszystkie 
		/// indeksy od zwroconego adresu do (adres + rozmiar).
		/// </summary>
		public uint ListBase
		{
			get { return this.listBase; }
		}


		/// <summary>
		/// Zwraca ilosc elementow w display liscie.
		/// </summary>
		public int Size
		{
			get { return this.size; }
		}


		#endregion Properties 

		#region Methods (13) 

		/// <summary>
		/// Tworzy nowa display liste o rozmiarze 1.
		/// </summary>
		public void CreateList()
		{
			this.CreateList(1);
		}


		/// <summary>
		/// Tworzy nowa display liste o zadanym rozmiarze
		/// </summary>
		/// <param name="size">
		/// @param size: rozmiar display listy.
		/// </param>
		public void CreateList(int size)
		{
			this.size = size;
			// glGenLists returns the first of size consecutive names, or 0 on failure.
			this.listBase = OpenGL.glGenLists(size);

			if (this.listBase == 0)
			{
				throw new Exception("Can't create DisplayList");
			}
		}


		/// <summary>
		/// Uwalnia zasoby w systemie operacyjnym zwiazane z display lista.
		/// </summary>
		public void DestroyList()
		{
			// The name 0 is never a valid list, so after destruction a second call, or a call
			// through Dispose, does nothing. Names that were created but never compiled are freed too.
			if (this.listBase != 0)
			{
				OpenGL.glDeleteLists(this.listBase, this.size);

				this.listBase = 0;
				this.size = 0;
			}
		}


		/// <summary>
		/// Sprawdza, czy display lista jest poprawna.
		/// </summary>
		public bool IsValid()
		{
			// Some drivers count a name as a list only once glNewList has used it; there a list that
			// was created but never compiled counts as invalid.
			return this.listBase != 0 && OpenGL.glIsList(this.listBase) == OpenGL.GL_TRUE;
		}


		/// <summary>
		/// Wywoluje pierwsza display liste z niniejszego zbioru  
		/// </summary>
		public void Call()
		{
			this.Call(0);
		}


		/// <summary>
		/// Wywoluje display list o podanym indeksie.
		/// </summary>
		public void Call(uint index)
		{
			// Indices run from 0 to size - 1 and map to listBase + index.
			if (index >= this.size)
			{
				throw new Exception("Index out of range.");
			}

			OpenGL.glCallList(this.listBase + index);
		}


		/// <summary>
		/// Kompiluje pierwsza display liste z niniejszej listy.
		/// </summary>
		public void Compile()
		{
			this.Compile(0);
		}


		/// <summary>
		/// Kompiluje, bez wykonania, wybrana liste.
		/// </summary>
		/// <param name="index">
		/// @param index: indeks wybranej listy.
		/// </param>
		public void Compile(uint index)
		{
			this.CompileList(index, OpenGL.GL_COMPILE);
		}


		/// <summary>
		/// Kompiluje i wywoluje pierwsza liste z niniejszego zbioru.
		/// </summary>
		public void CompileAndExecute()
		{
			this.CompileAndExecute(0);
		}


		/// <summary>
		/// Kompiluje i wykonuje wybrana liste z niniejszego zbioru.
		/// </summary>
		public void CompileAndExecute(uint index)
		{
			this.CompileList(index, OpenGL.GL_COMPILE_AND_EXECUTE);
		}


		/// <summary>
		/// Tworzy display liste.
		/// </summary>
		/// <param name="index">
		/// @param index: indeks wybranej display listy zbioru.
		/// </param>
		/// <param name="Param">
		/// @param param: kompilacja i/lub wykonanie display listy.
		/// </param>
		private void CompileList(uint index, uint Param)
		{
			if (index >= this.size)
			{
				throw new Exception("Index out of range.");
			}

			// A list that was never created has no names, so no compile is started and
			// compileProgress stays false, and a later EndCompile throws.
			if (this.listBase != 0)
			{
				// Commands issued from here until EndCompile are recorded into this list. OpenGL
				// does not allow nesting glNewList.
				OpenGL.glNewList(this.listBase + index, Param);
				this.compileProgress = true;
			}
		}


		/// <summary>
		/// Konczy utworzenie current display list
		/// </summary>
		public void EndCompile()
		{
			if (this.compileProgress)
			{
				OpenGL.glEndList();
				this.compileProgress = false;
			}
			else
			{
				throw new Exception("DisplayList not in compile state");
			}
		}


		/// <summary>
		/// Metoda IDisposable
		/// </summary>
		public virtual void Dispose()
		{
			// Requires the OpenGL context that owns the lists to be current on the calling thread.
			this.DestroyList();
		}


		#endregion Methods 
	} 
}
