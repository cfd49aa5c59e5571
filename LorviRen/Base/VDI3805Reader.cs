/*
 * Builds one Symbol from a semicolon-separated text file, with one solid for each accepted line:
 * boxes, cylinders and cones. Field 3 names the kind, fields 4 to 6 give the position, fields 7 to
 * 12 give two vertices for the rotation, and the fields from 13 on give the sizes.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.IO;
using LorviRen.Symbols;
using LorviRen.Symbols.ThreeD;

namespace LorviRen.Base
{
	/// <summary>
	/// Reads a VDI3805- File
	/// </summary>
	public class VDI3805Reader
	{
		public VDI3805Reader()
		{
		}

		/// <summary>
		/// Reading VDI3805 files
		/// </summary>
		/// <param name="FileName">Filename</param>
		/// <returns>The Symbol</returns>
		public static ISymbol ReadFile(string FileName)
		{
			StringCollection Lines = new StringCollection();
			// The whole file is read into memory and the streams are closed before any line is
			// parsed.
			FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read);
			StreamReader sReader = new StreamReader(fs);
			sReader.BaseStream.Seek(0, SeekOrigin.Begin);  
			while (sReader.Peek() > -1) 
				Lines.Add (sReader.ReadLine());
			sReader.Close();
			fs.Close();
			Symbol ret = new Symbol();
			// A fixed English culture makes '.' the decimal separator whatever the machine's
			// settings are.
			System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("EN-US");
			foreach(string Line in Lines)
			{
				char[] chars = ";".ToCharArray();
				string[] Args = Line.Split(chars);
				if (Args[0] != "970.02") continue; // wrong Version.
				// Position and size fields are divided by 1000, so 2500 becomes 2.5. The rotation
				// fields 7 to 12 are used unscaled.
				double x = System.Double.Parse(Args[4],ci) / 1000;
				double y = System.Double.Parse(Args[5],ci) / 1000;
				double z = System.Double.Parse(Args[6],ci) / 1000;
				// A line with fewer than 13 fields throws at this point, before its kind is
				// checked.
				Vertex a = new Vertex(System.Double.Parse(Args[7],ci),
									System.Double.Parse(Args[8],ci),
									System.Double.Parse(Args[9],ci));
				Vertex b = new Vertex(System.Double.Parse(Args[10],ci),
									System.Double.Parse(Args[11],ci),
									System.Double.Parse(Args[12],ci));

				// Kinds other than these three are skipped.
				switch (Args[3])
				{
					case "QUAD": 
						// Boxes and cylinders are only taken when field 2 is "G"; cones take any
						// value there.
						if (Args[2] != "G") continue; // only installation space.
						Quader q = new Quader();
						q.Position = new Position(x,y,z);
						q.Rotation = new Rotation(a,b);
						q.Size = new Vertex(System.Double.Parse(Args[13],ci) / 1000,
											System.Double.Parse(Args[14],ci) / 1000,
											System.Double.Parse(Args[15],ci) / 1000);
						ret.Items.Add(q);
						break;
					case "ZYLI":
						if (Args[2] != "G") continue; // only installation space.
						Zylinder z3d = new Zylinder();
						z3d.Position = new Position(x,y,z);
						z3d.Rotation = new Rotation(a,b);
						z3d.Length = System.Double.Parse(Args[13],ci) / 1000;
						z3d.Radius = System.Double.Parse(Args[14],ci) / 1000;
						ret.Items.Add(z3d);
						break;
					case "KEGL":
						Cone c = new Cone();
						c.Position = new Position(x,y,z);
						c.Rotation = new Rotation(a,b);
						c.Length = System.Double.Parse(Args[13],ci) / 1000;
						c.Radius1 = System.Double.Parse(Args[14],ci) / 1000;
						c.Radius2 = System.Double.Parse(Args[15],ci) / 1000;
						ret.Items.Add(c);
						break;
				}
			}
			return (ISymbol)ret;
		}
	}
}
